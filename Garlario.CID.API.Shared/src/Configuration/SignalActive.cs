namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Enum for digital signal description
    /// </summary>
    public enum SignalActive
    {
        /// <summary>
        /// Which logic level of a digital signal counts as active.
        /// </summary>
        Low =0,
        High=1
    }
}
