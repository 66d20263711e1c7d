/*
 * Serializable holder for the maximum and minimum values of a fast signal and a slow signal,
 * stored as integers.
 */
using System;

namespace Garlario.CID.API.Shared.ClldBoard
{
    [Serializable]
    public class FastSlowSignalResults
    {
        public int FastMaxSignal { get; set; }
        public int FastMinSignal { get; set; }
        public int SlowMaxSignal { get; set; }
        public int SlowMinSignal { get; set; }
    }
}
