namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// How an axis finds its reference position at startup. The numeric values are fixed and listed
    /// explicitly, so new members must take new numbers and existing ones must keep theirs. NoIndex
    /// loses the position after a power cycle. OnlyMotorInit sets up the motor without setting a
    /// position. The combined-encoder variants add a Gray-code disk and, in the last variant,
    /// indices for re-initialization.
    /// </summary>
    public enum AxisInitType
    {
        /// <summary>
        /// Build-in axis sensor is used for initialization. Homing is performed by hardstop / hardstop switch
        /// </summary>
        Hardstop = 0,

        /// <summary>
        /// Build-in axis sensor is used for initialization. Axis can move endless rotation
        /// </summary>
        SensorInitForEndlessRotation = 1,

        /// <summary>
        /// One software index is available for initialization
        /// </summary>
        Index = 2,

        /// <summary>
        /// No index is available for initialization. Init position is NOT stored after power cycle
        /// </summary>
        NoIndex = 3,

        /// <summary>
        /// Gray-Code Disk is used for initialization.
        /// </summary>
        GrayCodeDisk = 4,

        /// <summary>
        /// Encoders located on motor and external side are used for initialization. Motor free wheeling is always ON
        /// </summary>
        CombinedEncoders = 5,

        /// <summary>
        /// Absolute I2C encoder is used for initialization.
        /// </summary>
        AbsoluteI2CEncoder = 6,

        /// <summary>
        /// Hardstop with hardstop switch, mostly used Hardstop detection but can be used for axes with Hardstop switch only
        /// </summary>
        HardstopAndSensor = 7,

        /// <summary>
        /// Combined Encoders and Gray-Code Disk are used for initialization.
        /// </summary>
        CombinedEncodersAndGrayCodedDisk = 8,

        /// <summary>
        /// Combined Encoders and Gray-Code Disk are used for initialization and index is used to do during re-initialization
        /// </summary>
        CombinedEncodersAndGrayCodedDiskWithIndices = 9,

        /// <summary>
        /// Axis will only Init Motor and not do any Position-Init
        /// </summary>
        OnlyMotorInit = 10,

        /// <summary>
        /// Build-in axis sensor is used for initialization. After HardStop is found, than InitZero distance is added / subtracted
        /// </summary>
        SensorInitForAxisWithHardstop = 11,
    }
}
