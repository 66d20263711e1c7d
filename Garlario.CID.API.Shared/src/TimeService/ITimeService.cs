using System;
using System.Threading;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// This is an interface for <see cref="TimeService"/>.
    /// </summary>
    public interface ITimeService
    {
        /// <summary>
        /// Gets a <see cref="System.DateTime"/> object that is set to the current date and time on this computer, expressed as the Coordinated Universal Time (UTC).
        /// </summary>
        DateTime UtcNow { get; }

        /// <summary>
        /// Gets a <see cref="System.DateTime"/> object that minimum date value expressed in the Coordinated Universal Time (UTC) Zone.
        /// </summary>
        DateTime UtcMinValue { get; }

        /// <summary>
        /// Suspends the current thread for at least the specified timeout.
        /// </summary>
        /// <param name="timeout">
        /// As defined by <see cref="System.Threading.Thread"/> class.
        /// </param>
        void Sleep(TimeSpan timeout);

        /// <summary>
        /// Creates a <see cref="Timer"/>.
        /// </summary>
        /// <param name="name">
        /// A timer must have a name. The name of a timer is used mainly for debugging, timer supervision and
        /// the error trace. To improve supervision and error tracing clarity, it is essential to name timers
        /// properly.
        /// </param>
        /// <param name="interval">
        /// As defined by <see cref="System.Timers.Timer"/> class.
        /// </param>
        /// <param name="autoReset">
        /// As defined by <see cref="System.Timers.Timer"/> class.
        /// </param>
        /// <param name="timerId">
        /// Each timer may be assigned a unique timer ID. The timer ID is used mainly for debugging and
        /// supervision purpose. It is suggested to give each timer a unique timer ID, but it is not mandatory.
        /// If a timer is not given a timer ID, then, default timer ID would be assigned for it.
        /// </param>
        /// <returns>
        /// An object of <see cref="ITimer"/>.
        /// </returns>
        ITimer CreateTimer(string name, TimeSpan interval, bool autoReset, object timerId = null);

        /// <summary>
        /// Creates a named stopwatch. The name serves the same debugging and supervision purpose as
        /// the names given to timers.
        /// </summary>
        IStopWatch CreateStopWatch(string name);

        /// <summary>
        /// Same as <see cref="ITimer"/>. The only difference is that the callback methods(OnElapsed) of this
        /// timer is fired at UI-thread.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="interval"></param>
        /// <param name="timerId"></param>
        ITimer CreateUiTimer(string name, TimeSpan interval, object timerId = null);

        /// <summary>
        /// Creates a <see cref="System.Threading.Timer"/>.
        /// </summary>
        /// <param name="name">
        /// A timer must have a name. The name of a timer is used mainly for debugging, timer supervision and
        /// the error trace. To improve supervision and error tracing clarity, it is essential to name timers
        /// properly.
        /// </param>
        /// <param name="callback">
        /// As defined by <see cref="System.Threading.Timer"/> class.
        /// </param>
        /// <param name="state">
        /// As defined by <see cref="System.Threading.Timer"/> class.
        /// </param>
        /// <param name="dueTime">
        /// As defined by <see cref="System.Threading.Timer"/> class.
        /// </param>
        /// <param name="period">
        /// As defined by <see cref="System.Threading.Timer"/> class.
        /// </param>
        /// <returns>
        /// An object of <see cref="ISystemThreadingTimer"/>.
        /// </returns>
        ISystemThreadingTimer CreateSystemThreadingTimer(string name, TimerCallback callback,
                                                         object state, uint dueTime, long period);
    }
}
