namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Indicates for which condition an asynchronous event should be triggered
    /// </summary>
    public enum EventCondition
    {
        /// <summary>
        /// Event triggers when a limit in the defined current sensor has been exceeded
        /// </summary>
        ADCUpperLimitExceeded = 0,
        /// <summary>
        /// Event triggers when a limit in the defined current sensor has been exceeded
        /// </summary>
        ADCLowerLimitExceeded = 1,
        /// <summary>
        /// Event triggers when a new value of the defined current sensor is acquired
        /// </summary>
        NewADCValue = 2,
        /// <summary>
        /// Event triggers when the defined digital input signal toggles to HIGH
        /// </summary>
        PositiveEdge = 3,
        /// <summary>
        /// Event triggers when the defined digital input signal toggles to LOW
        /// </summary>
        NegativeEdge = 4,
        /// <summary>
        ///  Event triggers when the defined digital input signal toggles;
        /// </summary>
        AnyEdge = 5,
        /// <summary>
        /// Event triggers when a PWM overload occurs, in the top level axis only
        /// </summary>
        PWMOverLoad = 6,
        /// <summary>
        /// Event triggers when a PWM time out occurs, in the top level axis only
        /// </summary>
        PWMTimeout = 7
    }
}
