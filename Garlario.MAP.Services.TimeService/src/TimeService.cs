/*
 * Implements ITimeService by passing clock reads, sleeps and delays straight to DateTime, Thread
 * and Task, and builds a fresh timer or stopwatch wrapper on each create call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garlario.MAP.Contracts.Services.TimeService;
using ITimer = Garlario.MAP.Contracts.Services.TimeService.ITimer;

namespace Garlario.MAP.Services.TimeService
{
	public class TimeService : ITimeService
	{
		public DateTime UtcNow => DateTime.UtcNow;

		public DateTime Now => DateTime.Now;

		/// <summary>
		/// DateTime.MinValue has Kind Unspecified, not Utc.
		/// </summary>
		public DateTime UtcMinValue => DateTime.MinValue;

		public void Sleep(TimeSpan timeout)
		{
			// Blocks the calling thread, unlike Delay, which returns a task.
			Thread.Sleep(timeout);
		}

		/// <inheritdoc />
		public Task Delay(TimeSpan delay)
		{
			return Task.Delay(delay);
		}

		/// <inheritdoc />
		public Task Delay(int delay)
		{
			// The int overload counts milliseconds, as Task.Delay(int) does.
			return Task.Delay(delay);
		}

		/// <inheritdoc />
		public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
		{
			return Task.Delay(delay, cancellationToken);
		}

		public ITimer CreateTimer(string name, TimeSpan interval, bool autoReset, object timerId)
		{
			// The new System.Timers.Timer starts stopped, so callers must call Start and later
			// Dispose.
			return new TimerWrapper(interval, autoReset, timerId);
		}

		public IStopWatch CreateStopWatch(string name)
		{
			return new StopWatchWrapper();
		}

		public ISystemThreadingTimer CreateSystemThreadingTimer(string name, TimerCallback callback, object state, long dueTime, long period)
		{
			return new SystemThreadingTimerWrapper(callback, state, dueTime, period);
		}
	}
}
