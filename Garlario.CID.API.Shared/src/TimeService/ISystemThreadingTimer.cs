using System;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// An interface providing a few functions of <see cref="System.Threading.Timer"/> class.
    /// </summary>
    public interface ISystemThreadingTimer : IDisposable
    {
        /// <summary>
        /// Changes the start time and the interval between method invocations for a timer, using
        /// 32-bit signed integers to measure time intervals.
        /// </summary>
        /// <param name="dueTime">
        /// The amount of time to delay before the callback is invoked, in milliseconds.
        /// </param>
        /// <param name="period">
        /// The time interval between invocations of the callback, in milliseconds.
        /// </param>
        /// <returns>
        /// True if the timer was successfully updated; otherwise, false.
        /// </returns>
        bool Change(uint dueTime, long period);
    }
}
