/*
 * Holds a Min and a Max of any type; the copy constructor takes over both values.
 */
using System;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// A settable, XML-serializable Min/Max pair.
    /// </summary>
    [Serializable]
    public class Range<T>
    {
        public Range()
        {
        }

        /// <summary>
        /// A null other throws NullReferenceException.
        /// </summary>
        public Range(Range<T> other)
        {
            Min = other.Min;
            Max = other.Max;
        }

        public T Min { get; set; }

        public T Max { get; set; }
    }
}
