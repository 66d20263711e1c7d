namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Sensitivity parameter group selection.
    /// </summary>
    public enum SensitivityParameterGroup
    {
        /// <summary>
        /// Unknown group. Used when this object was created from reading a board's current status.
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// Use settings for ethanol
        /// </summary>
        Ethanol = 0x01,

        /// <summary>
        /// Use settings for deionized water
        /// </summary>
        DeionizedWater = 0x02,

        /// <summary>
        /// Use settings for blood
        /// </summary>
        Blood = 0x03,

        /// <summary>
        /// Use settings for board-tip-connection-test
        /// </summary>
        BoardTipConnectionTest = 0x04,

        /// <summary>
        /// Use settings for QC-noise-test with liquid FCA
        /// </summary>
        NoiseTestLiquidFca = 0x05,

        /// <summary>
        /// Use settings for QC-noise-test with air FCA
        /// </summary>
        NoiseTestAirFca = 0x06,

        /// <summary>
        /// Parameter group 7.
        /// </summary>
        SPG7 = 0x07,

        /// <summary>
        /// Parameter group 8.
        /// </summary>
        SPG8 = 0x08,

        /// <summary>
        /// Parameter group 9.
        /// </summary>
        SPG9 = 0x09,

        /// <summary>
        /// Parameter group 10.
        /// </summary>
        SPG10 = 0x0A,

        /// <summary>
        /// Parameter group 11.
        /// </summary>
        SPG11 = 0x0B,

        /// <summary>
        /// Parameter group 12.
        /// </summary>
        SPG12 = 0x0C
    }
}
