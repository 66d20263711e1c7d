/*
 * Serializable record of one channel's liquid detection outcome, filled in through its setters.
 */
using System;

namespace Garlario.CID.API.Shared.ClldBoard
{
    [Serializable]
    public class ClldLiquidDetectionResult
    {
        public ClldLiquidDetectionResult()
        {
            // A new instance reports Undefined until a caller sets a real result.
            Result = ClldDetectionResult.Undefined;
        }

        public int Channel { get; set; }
        public ClldDetectionResult Result { get; set; }
        public Dip Dip { get; set; }
        public double? DetectionPositionClld { get; set; }
        public CoreException ClldException { get; set; }
    }
}
