/*
 * Carries the calculated and hardcoded CRC strings plus the instrument and module ids. No message
 * is passed to Exception, so the default text appears and these properties hold the details.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class BootloaderChecksumMissmatchException : Exception
    {
        public string CalculatedCrc { get; }
        public string HardcodedCrc { get; }
        public InstrumentId InstrumentId { get; }
        public int ModuleId { get; }

        public BootloaderChecksumMissmatchException(string calculatedCrc, string hardcodedCrc, InstrumentId instrumentId, int moduleId)
        {
            CalculatedCrc = calculatedCrc;
            HardcodedCrc = hardcodedCrc;
            InstrumentId = instrumentId;
            ModuleId = moduleId;
        }
    }
}
