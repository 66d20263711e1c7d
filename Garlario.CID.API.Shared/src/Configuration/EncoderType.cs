namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Enum for MC-Base FW knowing encoders
    /// </summary>
    public enum EncoderType
    {
        /// <summary>
        /// No encoder present or used
        /// </summary>
        None = 0,

        /// <summary>
        /// QEP1, RS485 factory encoder
        /// </summary>
        QEP1 = 1,

        /// <summary>
        /// Quadrature Encoder Pulse External connector external encoder
        /// </summary>
        QEP2 = 2,

        /// <summary>
        /// ABS MD58, CAN
        /// </summary>
        ABS = 3,

        /// <summary>
        /// Quadrature Encoder Pulse External connector external encoder and in/output Hall sensors on output shaft of the reducer
        /// </summary>
        TWINQEP = 4
    }
}
