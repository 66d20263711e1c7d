namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Specifies whether an event should be executed in interrupt vs. polling mode
    /// </summary>
    public enum EventPriority
    {
        /// <summary>
        /// Execute in interrupt mode
        /// </summary>
        High = 0,
        /// <summary>
        /// Execute in polling mode
        /// </summary>
        Low = 1
    }
}
