namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Available actions after an asynchronous event has occurred.
    /// </summary>
    public enum EventActionReport
    {
        /// <summary>
        /// Report current ADC value
        /// </summary>
        ReportADInput = 0,

        /// <summary>
        /// Report current state of the digital input signal
        /// </summary>
        ReportDigitalInput = 1,

        /// <summary>
        /// Start a PWM profiles for the defined axis
        /// </summary>
        StartPWMProfile = 2
    }
}
