namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Self-test modes.
    /// </summary>
    public enum SelftestMode
    {
        /// <summary>
        /// Board is not mounted on instrument.
        /// </summary>
        BoardNotMountedOnInstrument = 0x00,

        /// <summary>
        /// Board is mounted on instrument.
        /// </summary>
        BoardMountedOnInstrument = 0x01
    }
}
