/*
 * Serializable set of motion values: speed, acceleration, deceleration, and a minimum and maximum
 * distance, all stored as doubles.
 */
using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    ///     Represents movement information data structure.
    /// </summary>
    [Serializable]
    public class MoveInfo
    {
        public MoveInfo()
        {
        }

        public MoveInfo(MoveInfo moveInfo)
        {
            // Copies all five values, so the new object can be changed without touching the
            // source; the source must not be null.
            Speed = moveInfo.Speed;
            Acceleration = moveInfo.Acceleration;
            Deceleration = moveInfo.Deceleration;
            MinDistanceInc = moveInfo.MinDistanceInc;
            MaxDistanceInc = moveInfo.MaxDistanceInc;
        }

        public double Speed { get; set; }
        public double Acceleration { get; set; }
        public double Deceleration { get; set; }
        public double MinDistanceInc { get; set; }
        public double MaxDistanceInc { get; set; }
    }
}
