/*
 * Describes a single move segment by its ramp type, distance, speed, nonzero duration and
 * successor flag.
 */
using System;

namespace Garlario.CID.API.Shared
{
    public class MoveSegment : IMoveSegment
    {
        /// <summary>
        /// Delegates to the four-argument constructor, so IsSuccessor is not copied and the copy
        /// always starts with false.
        /// </summary>
        public MoveSegment(MoveSegment toCopy)
            : this(toCopy.MoveType, toCopy.Distance, toCopy.Speed, toCopy.Duration)
        {
        }

        public MoveSegment(RampType moveType, double distance, double speed, uint duration)
        {
            // A zero duration is rejected at construction with an ArgumentException that names the
            // duration parameter.
            if (duration == 0)
            {
                throw new ArgumentException("Duration must not be zero", "duration");
            }
            Speed = speed;
            Duration = duration;
            Distance = distance;
            MoveType = moveType;
        }

        public MoveSegment(RampType moveType, double distance, double speed, uint duration, bool isSuccessor)
        {
            if (duration == 0)
            {
                throw new ArgumentException("Duration must not be zero", "duration");
            }
            Speed = speed;
            Duration = duration;
            Distance = distance;
            MoveType = moveType;
            IsSuccessor = isSuccessor;
        }

        public double Distance { get; set; }
        public uint Duration { get; set; }
        public double Speed { get; set; }
        public RampType MoveType { get; set; }
        public bool IsSuccessor { get; set; }
    }
}
