using System;

namespace Garlario.CID.API.Shared.Arc
{
    /// <summary>
    /// Valve flags for monitoring.
    /// </summary>
    [Flags]
    public enum ChannelMonitorValveFlags
    {
        /// <summary>
        /// Valve has been ventilated.
        /// </summary>
        Ventilate = 0x01,
        
        /// <summary>
        /// Valve has been dispensed.
        /// </summary>
        Dispense = 0x02,

        /// <summary>
        /// Valve has been aspirated.
        /// </summary>
        Aspirate = 0x04
    }
}
