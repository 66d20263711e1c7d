namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Dip monitoring flags. Depends on board.
    /// </summary>
    public enum DipMonitoring
    {
        /// <summary>
        /// Monitor dip-in events only.
        /// </summary>
        In = 0x01,

        /// <summary>
        /// Monitor dip-in and dip-out events.
        /// </summary>
        InOut = 0x02,

        /// <summary>
        /// Monitor dip-out events only.
        /// </summary>
        Out = 0x03,

        /// <summary>
        /// Monitor permanent connection events of the board tip.
        /// </summary>
        QcBoardTipConnectionTest = 0x04,

        /// <summary>
        /// Monitor for valid signal for QC noise test.
        /// </summary>
        QcNoiseTestTest = 0x05,

        /// <summary>
        /// Monitoring mode 6.
        /// </summary>
        DEG6 = 0x06,

        /// <summary>
        /// Monitoring mode 7
        /// </summary>
        DEG7 = 0x07,

        /// <summary>
        /// Monitoring mode 8.
        /// </summary>
        DEG8 = 0x08,

        /// <summary>
        /// Monitoring mode 9.
        /// </summary>
        DEG9 = 0x09,

        /// <summary>
        /// Monitoring mode 10.
        /// </summary>
        DEG10 = 0x0A,

        /// <summary>
        /// Monitoring mode 11.
        /// </summary>
        DEG11 = 0x0B,

        /// <summary>
        /// Monitoring mode 12.
        /// </summary>
        DEG12 = 0x0C
    }
}
