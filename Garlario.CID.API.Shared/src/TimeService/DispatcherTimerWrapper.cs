/*
 * Adapts a WPF DispatcherTimer to ITimer and tags every Elapsed event with the timer id given at
 * construction, so one handler can tell several timers apart.
 */
using System;
using System.Windows.Threading;

namespace Garlario.CID.API.Shared.TimeService
{
    internal class DispatcherTimerWrapper : ITimer, IDisposable
    {
        private readonly DispatcherTimer _dispatcherTimer;
        private readonly object _timerId;

        public DispatcherTimerWrapper(TimeSpan interval, object timerId)
        {
            // The timer binds to the dispatcher of the thread that constructs it, and ticks are
            // raised on that thread. It must therefore be created on the thread whose dispatcher
            // should run the handlers.
            _dispatcherTimer = new DispatcherTimer();
            Interval = interval;
            _dispatcherTimer.Tick += OnTick;
            _timerId = timerId;
        }

        public event EventHandler<TimerIdEventArgs> Elapsed;

        public TimeSpan Interval
        {
            get { return _dispatcherTimer.Interval; }
            set { _dispatcherTimer.Interval = value; }
        }

        public void Start()
        {
            _dispatcherTimer.Start();
        }

        public void Stop()
        {
            _dispatcherTimer.Stop();
        }

        /// <summary>
        /// A DispatcherTimer holds nothing to release; stopping it lets the dispatcher drop it.
        /// </summary>
        public void Dispose()
        {
            _dispatcherTimer.Stop();
        }

        private void OnTick(object sender, EventArgs e)
        {
            Elapsed?.Invoke(this, new TimerIdEventArgs(_timerId));
        }
    }
}
