using System;

namespace Garlario.MAP.Contracts.Services.TimeService
{
    /// <summary>
    ///     Interface to System.Threading.Timer functionality.
    ///     Enables us to test classes that use timers.
    /// </summary>
    public interface ISystemThreadingTimer : IDisposable
    {
        /// <summary>
        /// Mirrors System.Threading.Timer.Change; times are in milliseconds, so tests can drive
        /// timers without real waiting.
        /// </summary>
        bool Change(long dueTime, long period);
    }
}
