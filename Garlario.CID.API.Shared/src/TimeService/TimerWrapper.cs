/*
 * Adapts System.Timers.Timer to ITimer and re-raises each Elapsed event with the id given at
 * construction. Handlers run on thread-pool threads, because this wrapper never sets a
 * synchronizing object.
 */
using System;
using System.Timers;

namespace Garlario.CID.API.Shared.TimeService
{
    internal class TimerWrapper : ITimer, IDisposable
    {
        private readonly Timer _timer;
        private readonly object _timerId;

        public TimerWrapper(TimeSpan interval, bool autoReset, object timerId)
        {
            // The interval is converted to milliseconds, and a zero or negative value makes the
            // timer throw an ArgumentException. With AutoReset false, the timer fires once per
            // Start.
            _timer = new Timer(interval.TotalMilliseconds) { AutoReset = autoReset };
            _timer.Elapsed += OnElapsed;
            _timerId = timerId;
        }

        public event EventHandler<TimerIdEventArgs> Elapsed;

        public TimeSpan Interval
        {
            get { return TimeSpan.FromMilliseconds(_timer.Interval); }
            set { _timer.Interval = value.TotalMilliseconds; }
        }

        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        private void OnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            Elapsed?.Invoke(this, new TimerIdEventArgs(_timerId));
        }
    }
}
