using System;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// An interface providing a few functions of <see cref="System.Diagnostics.Stopwatch"/> class.
    /// </summary>
    public interface IStopWatch
    {
        /// <summary>
        /// Starts or resumes measuring elapsed time for an interval.
        /// </summary>
        void Start();

        /// <summary>
        /// Same as Stop followed by resetting the elapsed time to zero and then Start.
        /// </summary>
        void Restart();

        /// <summary>
        /// Stops measuring elapsed time for an interval.
        /// </summary>
        void Stop();

        /// <summary>
        /// Gets the total elapsed time measured by the current instance, in milliseconds, as <see cref="long"/>.
        /// </summary>
        long ElapsedMilliseconds { get; }

        /// <summary>
        /// Gets the total elapsed time measured by the current instance, as <see cref="System.TimeSpan"/>.
        /// </summary>
        TimeSpan Elapsed { get; }
    }
}
