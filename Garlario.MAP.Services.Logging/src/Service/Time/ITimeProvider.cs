/*
 * Abstracts reading the current time and starting a repeating timer callback.
 */
using System;

namespace Garlario.MAP.Services.Logging.Service.Time
{
    public interface ITimeProvider
    {
        DateTime Now { get; }
        IDisposable StartThreadingTimer(Action callback, TimeSpan period);
    }
}
