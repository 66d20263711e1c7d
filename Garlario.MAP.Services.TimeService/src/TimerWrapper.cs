/*
 * Adapts a System.Timers.Timer to ITimer, raising each tick again as Elapsed with this wrapper as
 * sender and the constructor's timerId in TimerIdEventArgs.
 */
using System;
using System.Timers;
using Garlario.MAP.Contracts.Services.TimeService;
using Timer = System.Timers.Timer;

namespace Garlario.MAP.Services.TimeService
{
	internal class TimerWrapper : ITimer
	{
		private readonly Timer _timer;
		private readonly object _timerId;

		public TimerWrapper(TimeSpan interval, bool autoReset, object timerId)
		{
			// The Timer constructor throws for an interval of zero or less, so TimeSpan.Zero fails
			// here.
			_timer = new Timer(interval.TotalMilliseconds) { AutoReset = autoReset };
			_timer.Elapsed += OnElapsed;

			_timerId = timerId;
		}

		public event EventHandler<TimerIdEventArgs> Elapsed;

		public TimeSpan Interval
		{
			get => TimeSpan.FromMilliseconds(_timer.Interval);
			set => _timer.Interval = value.TotalMilliseconds;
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
			// Runs on a thread-pool thread, since no SynchronizingObject is set.
			Elapsed?.Invoke(this, new TimerIdEventArgs(_timerId));
		}
	}
}
