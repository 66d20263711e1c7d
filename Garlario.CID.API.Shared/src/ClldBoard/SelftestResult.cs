namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Self-test result.
    /// </summary>
    public enum SelftestResult
    {
        /// <summary>
        /// Selftest has passed. Board OK.
        /// </summary>
        Passed = 0x00,

        /// <summary>
        /// Selftest failed. Use ErrorCode object to retrieve failure code.
        /// </summary>
        Failed = 0x01
    }
}
