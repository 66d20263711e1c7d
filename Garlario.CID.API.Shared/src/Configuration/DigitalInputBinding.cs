using System;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Enumeration which indicates, in which loop a digital input profile should be processed
    /// </summary>
    [Serializable]
    public enum DigitalInputBinding
    {
        /// <summary>
        /// interrupt service routine #1
        /// </summary>
        ISR1 = 0,
        
        /// <summary>
        /// interrupt service routine #2
        /// </summary>
        ISR2 = 1,
        
        /// <summary>
        /// polled profile
        /// </summary>
        POLLING = 2,

        /// <summary>
        /// Input signal is inactive
        /// </summary>
        INACTIVE = 3
    }
}
