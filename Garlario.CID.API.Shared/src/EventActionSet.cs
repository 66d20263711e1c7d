namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// This enumeration contains available actions after an asynchronous event has occurred.
    /// </summary>
    public enum EventActionSet
    {
        /// <summary>
        /// Set a new PWM value
        /// </summary>
        SetPWM = 0,
        /// <summary>
        /// Set the digital output to the defined level
        /// </summary>
        SetDigitalOutput = 1
    }
}
