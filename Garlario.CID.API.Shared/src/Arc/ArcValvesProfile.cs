/*
 * Builds timed power profiles for three valves (aspirate, dispense, ventilate), each a list of
 * segments pairing a duration with a valve power percentage. Segments are either passed in whole
 * through the constructor or appended in order through AddOn and AddOff. These methods check their
 * input and split an on phase into a boost part followed by a hold part. The combined duration is
 * the longest of the three profiles, and each profile's duration is the sum of its segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garlario.CID.API.Shared.Arc
{
    public class ArcValvesProfile
    {
        public ArcValvesProfile(IReadOnlyList<Segment> aspirateValveProfile,
                                IReadOnlyList<Segment> dispenseValveProfile,
                                IReadOnlyList<Segment> ventilateValveProfile)
        {
            AspirateValveProfile = new ValveProfile(aspirateValveProfile);
            DispenseValveProfile = new ValveProfile(dispenseValveProfile);
            VentilateValveProfile = new ValveProfile(ventilateValveProfile);
        }

        public ArcValvesProfile()
        {
            AspirateValveProfile = new ValveProfile();
            DispenseValveProfile = new ValveProfile();
            VentilateValveProfile = new ValveProfile();
        }

        public ValveProfile AspirateValveProfile { get; }
        public ValveProfile DispenseValveProfile { get; }
        public ValveProfile VentilateValveProfile { get; }

        /// <summary>
        /// Takes the maximum rather than the sum: profiles of 5, 12 and 0 ms give 12 ms, so a
        /// default-constructed instance gives 0.
        /// </summary>
        public double DurationMs => (new[] { AspirateValveProfile.DurationMs, DispenseValveProfile.DurationMs, VentilateValveProfile.DurationMs }).Max();

        public override string ToString()
        {
            return $"[Asp: {AspirateValveProfile} Dsp: {DispenseValveProfile} Vnt: {VentilateValveProfile}]";
        }

        public class Segment
        {
            public Segment(double durationMs, int valvePower)
            {
                ValvePower = valvePower;
                DurationMs = durationMs;
            }

            public int ValvePower { get; }
            public double DurationMs { get; }

            public override string ToString()
            {
                // Formats with one decimal place, e.g. 12.5 ms at power 40 prints "12.5ms 40%".
                return $"{DurationMs:F1}ms {ValvePower}%";
            }
        }

        public class ValveProfile
        {
            private readonly List<Segment> _segments;
            public IReadOnlyList<Segment> Segments => _segments;

            public ValveProfile(IReadOnlyList<Segment> segments)
            {
                // Copies the caller's segments into a new list, so later AddOn or AddOff calls
                // leave the caller's list unchanged.
                _segments = new List<Segment>(segments);
            }

            public ValveProfile()
            {
                _segments = new List<Segment>();
            }

            public void AddOn(double durationMs,
                              int holdPwmPercent,
                              double boostTimeMs,
                              int boostPmwPercent)
            {
                if (durationMs < 0)
                {
                    throw new ArgumentException($"Invalid valve on duration: {durationMs} ms");
                }

                // Boost must lie in 31..100 and hold in 21..100 percent. Any other value throws
                // before a segment is added.
                if (boostPmwPercent <= 30 || boostPmwPercent > 100 || holdPwmPercent <= 20 || holdPwmPercent > 100)
                {
                    throw new ArgumentException($"Invalid PWM value. Boost: {boostPmwPercent}%, hold: {holdPwmPercent}%");
                }

                // A zero duration passes validation but adds no segment.
                if (durationMs > 0)
                {
                    // If the on time fits within the boost time, it becomes one boost segment.
                    // Otherwise it splits: durationMs 10 with boostTimeMs 4 gives 4 ms at boost,
                    // then 6 ms at hold.
                    if (durationMs <= boostTimeMs)
                    {
                        _segments.Add(new Segment(durationMs, boostPmwPercent));
                    }
                    else
                    {
                        _segments.Add(new Segment(boostTimeMs, boostPmwPercent));
                        _segments.Add(new Segment(durationMs - boostTimeMs, holdPwmPercent));
                    }
                }
            }

            public void AddOff(double durationMs)
            {
                if (durationMs < 0)
                {
                    throw new ArgumentException($"Invalid valve off duration: {durationMs} ms");
                }
                // An off phase is a segment at power 0, and a zero-length off phase is dropped.
                if (durationMs > 0)
                {
                    _segments.Add(new Segment(durationMs, 0));
                }
            }

            /// <summary>
            /// An empty profile sums to 0.
            /// </summary>
            public double DurationMs => Segments.Sum(s => s.DurationMs);

            public override string ToString()
            {
                return $"[{string.Join(", ", Segments)}]";
            }
        }
    }
}
