using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Enum specifying type of ramp between two SinusSplines
    /// </summary>
    [Serializable]
    public enum RampType
    {
        /// <summary>
        /// Sinus shape ramp
        /// </summary>
        Sinus = 0,
        
        /// <summary>
        /// Linear ramp
        /// </summary>
        Linear = 1
    }
}
