using System;

namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// CLLD detection result.
    /// </summary>
    [Serializable]
    public enum ClldDetectionResult
    {
        /// <summary>
        /// Value not defined by FW.
        /// </summary>
        Undefined = 0x00,

        /// <summary>
        /// Detection was successful.
        /// </summary>
        DetectionSuccessful = 0x01,

        /// <summary>
        /// Performing detection failed due to a slow signal trigger level and delta trigger level failure (RC
        /// new value: -2).
        /// </summary>
        SlowSignalDeltaTriggerLevelFailure = 0x02,

        /// <summary>
        /// Performing detection failed due to a slow signal trigger level failure (RC new value: -3).
        /// </summary>
        SlowSignalTriggerLevelFailure = 0x03,

        /// <summary>
        /// Performing detection failed due to a slow signal trigger level and slow signal delta trigger level failure (RC
        /// new value: -4).
        /// </summary>
        SlowSignalTriggerLevelAndDeltaTriggerLevelFailure = 0x04,

        /// <summary>
        /// Performing detection failed due to a slow signal supervision failure (RC new value: -5).
        /// </summary>
        SlowSignalSupervisionFailure = 0x05,

        /// <summary>
        /// Performing detection failed because the PFG reached the end of the profile.
        /// </summary>
        PfgEndOfProfile = 0x06,

        /// <summary>
        /// Performing detection failed because the PFG supervision has been cleared.
        /// </summary>
        SupervisionFailureCleared = 0x07
    }
}
