namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Enum describing fundamental states of a drive (e.g. axis)
    /// </summary>
    public enum DriveState
    {
        /// <summary>
        /// Default value of the enum, holding no state.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Not initialized
        /// </summary>
        NotInitialized = 1,
        /// <summary>
        /// Axis ready for movement
        /// </summary>
        Ready = 2,
        /// <summary>
        /// Standby
        /// </summary>
        Standby = 3,
        /// <summary>
        /// Error state
        /// </summary>
        Error = 4,
        /// <summary>
        /// Axis is in constant force mode
        /// </summary>
        ConstantForce = 5,
        /// <summary> 
        ///Axis needs re-boot
        ///</summary> 
        NeedReboot = 6,
        /// <summary>
        /// ZeroG mode
        /// </summary>
        ZeroGravity,
        /// <summary>
        /// Gets the next implicit value after ZeroGravity, which is 7, so it is 8.
        /// </summary>
        FastStop
    }
}
