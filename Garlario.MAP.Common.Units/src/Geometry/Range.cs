using System;
using System.Collections.Generic;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units.Geometry
{
    /// <summary>
    /// Represents a range.
    /// Note that both bounds are inclusive
    /// </summary>
    public struct Range<T> where T : struct, IComparable<T>
    {
        /// <summary>
        /// Initializes a new Range object
        /// </summary>
        public Range(T min, T max)
        {
            // Equal bounds are allowed and form a single-point range; Min greater than Max throws
            // ArgumentException.
            PreCondition.AssertTrue(Comparer<T>.Default.Compare(max, min) >= 0, "Maximum is less than minimum , range is not valid!");
            Min = min;
            Max = max;
        }

        /// <summary>
        /// The inclusive minimum.
        /// </summary>
        public T Min { get; }

        /// <summary>
        /// The inclusive maximum.
        /// </summary>
        public T Max { get; }

        /// <summary>
        /// Returns true if the value is within the range, inclusive
        /// </summary>
        public bool WithinRange(T value)
        {
            // Both bounds are inclusive: for [1, 5], both 1 and 5 are within range.
            var minCheck = Comparer<T>.Default.Compare(Min, value) <= 0;
            var maxCheck = Comparer<T>.Default.Compare(value, Max) <= 0;

            return minCheck && maxCheck;
        }

        /// <summary>
        /// Checks if two <see cref="Range{T}"/> are overlapping.
        /// </summary>
        public bool AreOverlapping(Range<T> other)
        {
            // Strict comparisons mean ranges that only touch do not overlap: [1, 3] and [3, 5]
            // return false, although both contain 3.
            return Comparer<T>.Default.Compare(Max, other.Min) > 0 && Comparer<T>.Default.Compare(Min, other.Max) < 0;
        }

        /// <summary>
        /// Clamps a value to the valid range of this object.
        /// </summary>
        public T Clamp(T value)
        {
            // Values below Min are raised to Min; for [1, 5], Clamp(0) returns 1.
            if (value.CompareTo(Min) < 0)
            {
                return Min;
            }

            // Values up to and including Max are returned unchanged; above that, Max is returned,
            // so Clamp(9) on [1, 5] gives 5.
            if (value.CompareTo(Max) <= 0)
            {
                return value;
            }

            return Max; 
        }

        /// <summary>
        /// Returns the intersection of two ranges or throws an exception if they do not overlap.
        /// </summary>
        public Range<T> Intersect(Range<T> other)
        {
            // The larger of the two minimums and the smaller of the two maximums bound the
            // intersection: [1, 5] and [3, 8] give [3, 5].
            var min = Comparer<T>.Default.Compare(Min, other.Min) <= 0 ? other.Min : Min;
            var max = Comparer<T>.Default.Compare(Max, other.Max) <= 0 ? Max : other.Max;

            // Disjoint ranges make min exceed max, so the constructor throws; touching ranges give
            // a single-point range such as [3, 3].
            return new Range<T>(min, max);
        }

        /// <inheritdoc cref="object.ToString"/>
        public override string ToString()
        {
            // Invariant culture keeps number formatting the same across locales, e.g. "[1.5, 2]".
            return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}]", Min, Max);
        }
    }
}
