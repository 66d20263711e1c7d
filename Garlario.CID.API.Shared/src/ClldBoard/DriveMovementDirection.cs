namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Direction of the drive movement.
    /// </summary>
    public enum DriveMovementDirection
    {
        /// <summary>
        /// Move downwards (into liquid).
        /// </summary>
        Down = -1,

        /// <summary>
        /// Move upwards (out of liquid).
        /// </summary>
        Up = +1
    }
}
