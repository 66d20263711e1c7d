using System.Threading;
using Garlario.MAP.Contracts.Services.TimeService;

namespace Garlario.MAP.Services.TimeService
{
	/// <summary>
	/// Wraps System.Threading.Timer so it can be replaced; the timer starts as soon as it is
	/// constructed. Times are in milliseconds; -1 (Timeout.Infinite) disables the due time or period.
	/// </summary>
	internal class SystemThreadingTimerWrapper : ISystemThreadingTimer
	{
		private readonly Timer _timer;

		public SystemThreadingTimerWrapper(TimerCallback callback, object state, long dueTime, long period)
		{
			_timer = new Timer(callback, state, dueTime, period);
		}

		public bool Change(long dueTime, long period)
		{
			return _timer.Change(dueTime, period);
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
