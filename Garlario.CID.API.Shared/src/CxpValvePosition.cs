using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Known gripper valve positions.
    /// </summary>
    [Serializable]
    public enum CxpValvePosition 
    {
        /// <summary>
        /// Position undefined.
        /// </summary>
        Undefined = 0x00,
        /// <summary>
        /// Home position.
        /// </summary>
        Home,
        /// <summary>
        /// Position tip.
        /// </summary>
        Tip,
        /// <summary>
        /// Position system.
        /// </summary>
        System,
        /// <summary>
        /// Position bypass.
        /// </summary>
        Bypass
    }
}
