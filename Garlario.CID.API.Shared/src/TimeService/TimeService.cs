using System;
using System.Threading;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// Gives access to the real system clock, sleep and timers behind ITimeService so they can be
    /// swapped out in tests.
    /// </summary>
    public class TimeService : ITimeService
    {
        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }

        public DateTime UtcMinValue
        {
            // DateTime.MinValue has an unspecified Kind, not UTC.
            get { return DateTime.MinValue; }
        }

        public void Sleep(TimeSpan timeout)
        {
            Thread.Sleep(timeout);
        }

        /// <summary>
        /// The name argument is not used by any of the factory methods here.
        /// </summary>
        public ITimer CreateTimer(string name, TimeSpan interval, bool autoReset, object timerId)
        {
            return new TimerWrapper(interval, autoReset, timerId);
        }

        public IStopWatch CreateStopWatch(string name)
        {
            return new StopWatchWrapper();
        }

        public ITimer CreateUiTimer(string name, TimeSpan interval, object timerId)
        {
#if WINDOWS
            return new DispatcherTimerWrapper(interval, timerId);
#else
            // The UI timer is WPF: only the net10.0-windows build has it.
            throw new PlatformNotSupportedException();
#endif
        }

        public ISystemThreadingTimer CreateSystemThreadingTimer(string name, TimerCallback callback, object state,
            uint dueTime, long period)
        {
            return new SystemThreadingTimerWrapper(callback, state, dueTime, period);
        }
    }
}
