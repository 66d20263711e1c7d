/*
 * Measures elapsed time between start, restart and stop calls, readable as whole milliseconds or
 * as a TimeSpan.
 */
using System;

namespace Garlario.MAP.Contracts.Services.TimeService
{
    public interface IStopWatch
    {
        void Start();
        void Restart();
        void Stop();

        long ElapsedMilliseconds { get; }
        TimeSpan Elapsed { get; }
    }
}
