using System;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Enum for digital input event conditions
    /// </summary>
    [Serializable]
    public enum DigitalInputEventCondition
    {
        /// <summary>
        /// Event triggers when an input signal changes from LOW to HIGH
        /// </summary>
        PositiveEdge = 0,
        
        /// <summary>
        /// Event triggers when an input signal changes from HIGH to LOW
        /// </summary>
        NegativeEdge = 1
    }
}
