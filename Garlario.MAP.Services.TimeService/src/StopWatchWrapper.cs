/*
 * Passes each call to a single Stopwatch created with the wrapper. Elapsed time adds up across
 * Start and Stop calls until Restart resets it.
 */
using System;
using System.Diagnostics;
using Garlario.MAP.Contracts.Services.TimeService;

namespace Garlario.MAP.Services.TimeService
{
	/// <summary>
	/// Wraps System.Diagnostics.Stopwatch behind IStopWatch.
	/// </summary>
	internal class StopWatchWrapper : IStopWatch
	{
		private readonly Stopwatch _stopwatch = new Stopwatch();

		public void Start()
		{
			_stopwatch.Start();
		}

		public void Restart()
		{
			// Restart zeroes the elapsed time and starts timing in one call.
			_stopwatch.Restart();
		}

		public void Stop()
		{
			_stopwatch.Stop();
		}

		/// <summary>
		/// Whole milliseconds, truncated; Elapsed keeps the fraction.
		/// </summary>
		public long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

		public TimeSpan Elapsed => _stopwatch.Elapsed;
	}
}
