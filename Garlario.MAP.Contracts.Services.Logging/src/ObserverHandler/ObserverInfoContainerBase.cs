/*
 * Holds one observer registration: its key target, closure, filter, timeout and logging sink, plus
 * a pending-notification counter that GetPendingNotifications returns as is.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public class ObserverInfoContainerBase<TSubject>
    {
        /// <summary>
        /// Set to zero here; this class never changes it afterwards.
        /// </summary>
        protected int PendingNotifications;
        protected readonly IObserverLogging LoggingChannel;
        public readonly NotifyObserver<TSubject> Closure;
        public readonly Predicate<TSubject> Filter;

        protected ObserverInfoContainerBase(object target, NotifyObserver<TSubject> closure, Predicate<TSubject> filter,
            TimeSpan notificationTimeout, IObserverLogging loggingChannel)
        {
            Target = target;
            Closure = closure;
            Filter = filter;
            NotificationTimeout = notificationTimeout;
            LoggingChannel = loggingChannel;

            PendingNotifications = 0;
        }

        public bool IsInvalid { get; set; }

        public object Target { get; }

        public TimeSpan NotificationTimeout { get; }

        /// <summary>
        /// Only a strictly positive timeout counts: TimeSpan.Zero gives false, 50 ms gives true.
        /// </summary>
        public bool IsWaitingObserver => (NotificationTimeout.TotalMilliseconds > 0.0);

        public int GetPendingNotifications()
        {
            return PendingNotifications;
        }

        protected void LogException(Exception e)
        {
            // The target and the exception are attached as data at Warning severity. Nothing is
            // logged when no sink was passed in.
            LoggingChannel?.Log(() => "Error while notifying observer.",
                builder => builder.Add("observer", Target).Add("Exception", e), Severity.Warning);
        }
    }
}
