/*
 * Forwards each IStopWatch call to one Stopwatch, created stopped along with the wrapper, so
 * elapsed values start at zero and only Start or Restart begin timing.
 */
using System;
using System.Diagnostics;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// Wraps System.Diagnostics.Stopwatch behind IStopWatch.
    /// </summary>
    internal class StopWatchWrapper : IStopWatch
    {
        /// <summary>
        /// Restart zeroes and starts in one call; after Stop, Elapsed stays readable.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public void Start()
        {
            _stopwatch.Start();
        }

        public void Restart()
        {
            _stopwatch.Restart();
        }

        public void Stop()
        {
            _stopwatch.Stop();
        }

        public long ElapsedMilliseconds
        {
            get { return _stopwatch.ElapsedMilliseconds; }
        }

        public TimeSpan Elapsed
        {
            get { return _stopwatch.Elapsed; }
        }
    }
}
