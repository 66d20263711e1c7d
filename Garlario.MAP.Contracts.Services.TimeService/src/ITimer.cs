/*
 * Timer contract that callers start and stop, raising Elapsed with a TimerIdEventArgs so handlers
 * can tell timers apart.
 */
using System;

namespace Garlario.MAP.Contracts.Services.TimeService
{
    public interface ITimer : IDisposable
    {
        event EventHandler<TimerIdEventArgs> Elapsed;
        TimeSpan Interval { get; set; }

        void Start();
        void Stop();
    }
}
