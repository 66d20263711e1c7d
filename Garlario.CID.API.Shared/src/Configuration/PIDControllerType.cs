namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// PID loop selector; the numbers are fixed and must not be renumbered.
    /// </summary>
    public enum PIDControllerType : int
    {
        POS = 0,  // position
        CUR = 1,  // current
        Q = 2,    // torque
        D = 3     // velocity
    }
}
