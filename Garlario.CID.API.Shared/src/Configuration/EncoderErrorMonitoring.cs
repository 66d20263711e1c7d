namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Enum for enabling/disabling encoder error monitoring
    /// </summary>
    public enum EncoderErrorMonitoring
    {
        /// <summary>
        /// OFF is 0 and ON is 1, so a cast from a bool value maps false and true directly.
        /// </summary>
        OFF, // = false
        ON   // = true
    }
}
