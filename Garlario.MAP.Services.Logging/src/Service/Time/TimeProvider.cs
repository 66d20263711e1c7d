/*
 * Supplies the system's local time and wraps System.Threading.Timer for repeating callbacks;
 * disposing the returned timer stops them.
 */
using System;
using System.Threading;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.Logging.Service.Time
{
    internal class TimeProvider : ITimeProvider
    {
        public DateTime Now
        {
            get => DateTime.Now;
        }

        public IDisposable StartThreadingTimer(Action callback, TimeSpan period)
        {
            PreCondition.AssertNotNull(callback, nameof(callback));
            // Fires first on a thread-pool thread immediately, then every period; the unused timer
            // state is discarded.
            return new Timer(state => callback(),
                             state: null,
                             dueTime: TimeSpan.Zero,
                             period: period);
        }
    }
}
