using System.Collections.Generic;

namespace Garlario.CID.API.Shared.Arc
{
    /// <summary>
    /// Reads the recorded pressure log.
    /// </summary>
    public interface IPressureLogReader
    {
        /// <summary>
        /// Gets the entries of the pressure log.
        /// </summary>
        IEnumerable<PressureLogEntry> GetPressureLog(bool scaledValues);
    }
}
