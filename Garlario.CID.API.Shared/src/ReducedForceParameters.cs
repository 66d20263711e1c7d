/*
 * Serializable holder for a reduced-force value and two integer ramp timings, copied field by
 * field by ConstantForceMoveParameterSet.
 */
using System;

namespace Garlario.CID.API.Shared
{
    [Serializable]
    public class ReducedForceParameters
    {
        public ReducedForceParameters()
        {
        }

        public ReducedForceParameters(ReducedForceParameters reducedForceParameters)
        {
            // Copies all three values; the argument must not be null.
            ReducedForceAtHardstop = reducedForceParameters.ReducedForceAtHardstop;
            ForceReductionRampDelay = reducedForceParameters.ForceReductionRampDelay;
            ForceReductionRampDuration = reducedForceParameters.ForceReductionRampDuration;
        }

        public double ReducedForceAtHardstop { get; set; }
        public int ForceReductionRampDelay { get; set; }
        public int ForceReductionRampDuration { get; set; }
    }
}
