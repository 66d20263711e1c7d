/*
 * Thin wrapper over System.Threading.Timer. The callback runs on a thread-pool thread, and Change
 * and Dispose go straight to the timer, with Change returning the timer's own result.
 */
using System;
using System.Threading;

namespace Garlario.CID.API.Shared.TimeService
{
    internal class SystemThreadingTimerWrapper : ISystemThreadingTimer, IDisposable
    {
        private readonly Timer _timer;

        public SystemThreadingTimerWrapper(TimerCallback callback, object state, uint dueTime, long period)
        {
            _timer = new Timer(callback, state, dueTime, period);
        }

        public bool Change(uint dueTime, long period)
        {
            return _timer.Change(dueTime, period);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
