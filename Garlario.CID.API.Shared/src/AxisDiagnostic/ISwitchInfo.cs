using System;

namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Switch info encapsulating duration of the clicks on the switch
    /// </summary>
    public interface ISwitchInfo
    {
        /// <summary>
        /// Get switch duration
        /// </summary>
        TimeSpan Duration { get; }
    }
}
