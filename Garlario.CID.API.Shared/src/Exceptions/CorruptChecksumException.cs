using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    /// <summary>
    /// Represents an error if a config module consistency check fails.
    /// </summary>
    public class CorruptChecksumException : Exception
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="instrumentId">The instrument id.</param>
        /// <param name="moduleId">The id of the module where the config checksum check failed.</param>
        public CorruptChecksumException(InstrumentId instrumentId, int moduleId)
        {
            // No message is passed to the base, so the instrument and module are available only
            // through the properties.
            InstrumentId = instrumentId;
            ModuleId = moduleId;
        }

        /// <summary>
        /// Gets the instrument id.
        /// </summary>
        public InstrumentId InstrumentId { get; }

        /// <summary>
        /// Gets the id of the module where the config checksum check failed.
        /// </summary>
        public int ModuleId { get; }
    }
}
