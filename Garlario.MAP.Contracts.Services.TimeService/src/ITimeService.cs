using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.MAP.Contracts.Services.TimeService
{
    /// <summary>
    /// Allows access to the DateTime related functions of the System API.
    /// This enables use to replace the system time with a test time for unit tests and integration tests.    
    /// </summary>
    public interface ITimeService
    {
        /// <summary>
        /// The current time in UTC.
        /// In unit tests we can not rely on DateTime.Now because we want to 
        /// have reliable results.
        /// </summary>
        DateTime UtcNow { get; }
        
        /// <summary>
        /// The current local time.
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// Utc min value that should be used in error case.
        /// </summary>
        DateTime UtcMinValue { get; }

        /// <summary>
        /// Blocks the caller for the given time.
        /// </summary>
        /// <param name="timeout">time to wait</param>
        void Sleep(TimeSpan timeout);

        /// <summary>
        /// Waits the specified time.
        /// </summary>
        /// <param name="delay">The time the method waits.</param>
        /// <returns>Returns after the waited amount of time.</returns>
        Task Delay(TimeSpan delay);
        
        /// <summary>
        /// Waits the specified number of milliseconds.
        /// </summary>
        /// <param name="delay">The time the method waits.</param>
        /// <returns>Returns after the waited amount of time.</returns>
        Task Delay(int delay);
        
        /// <summary>
        /// Waits the specified time.
        /// </summary>
        /// <param name="delay">The time the method waits.</param>
        /// <param name="cancellationToken">This can be canceled to stop waiting before the delay has passed.</param>
        /// <returns>Returns after the waited amount of time or when the token is cancelled.</returns>
        /// <remarks>This construct is used to stop a Task.Delay(..) method during shutdown.</remarks>
        Task Delay(TimeSpan delay, CancellationToken cancellationToken);

        /// <summary>
        /// Creates a timer.
        /// </summary>
        ITimer CreateTimer(string name, TimeSpan interval, bool autoReset, object timerId = null);

        /// <summary>
        /// Creates a stop watch.
        /// </summary>
        IStopWatch CreateStopWatch(string name);

        /// <summary>
        /// Creates a system threading timer.
        /// </summary>
        ISystemThreadingTimer CreateSystemThreadingTimer(string name, TimerCallback callback, object state, long dueTime, long period);
    }
}
