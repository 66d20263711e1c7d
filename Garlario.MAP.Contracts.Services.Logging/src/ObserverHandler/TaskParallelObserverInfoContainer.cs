/*
 * Observer container that runs each notification as a task and counts pending notifications. Calls
 * for non-waiting observers are chained onto one task so they run one after another in order,
 * while waiting observers get a new pooled task for each call. A closure that throws is logged,
 * then either rethrown to the handler or the observer is deactivated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public sealed class TaskParallelObserverInfoContainer<TSubject> : ObserverInfoContainerBase<TSubject>
    {
        private readonly object _taskSync = new object();
        private Task _activeTask;

        public TaskParallelObserverInfoContainer(
            object target,
            NotifyObserver<TSubject> closure,
            Predicate<TSubject> filter,
            TimeSpan notificationTimeout,
            IObserverLogging loggingChannel)
            : base(target, closure, filter, notificationTimeout, loggingChannel)
        {
            // Starting from a completed task lets the first chained notification run at once.
            _activeTask = Task.CompletedTask;
        }

        public Task NotifyAsync(TSubject subject)
        {
            if (IsInvalid)
            {
                return Task.CompletedTask;
            }

            // InvokeAndHandleErrors decrements this count exactly once on each of its paths, and
            // an invalid container never increments it.
            Interlocked.Increment(ref PendingNotifications);

            lock (_taskSync)
            {
                if (IsWaitingObserver)
                {
                    return Task.Run(() => InvokeAndHandleErrors(subject));
                }

                // ContinueWith runs whatever the outcome of the previous notification, so one
                // failed call does not stop later ones, and the lock keeps the appends in order.
                _activeTask = _activeTask.ContinueWith(t => InvokeAndHandleErrors(subject));

                return _activeTask;
            }
        }

        private bool InvokeAndHandleErrors(TSubject subject)
        {
            if (IsInvalid)
            {
                Interlocked.Decrement(ref PendingNotifications);
                return false;
            }

            try
            {
                Closure(subject);
                return true;
            }
            catch(Exception e)
            {
                LogException(e);

                if (NotificationTimeout.TotalMilliseconds > 0)
                {
                    // Rethrow the exception in case of parallel notification.
                    // The exception should than be shown by the caller in the notify
                    // method of the observer handler during the notification period 
                    // until all started observers are notified.
                    throw;
                }
                // Without a positive timeout the handler does not track this task, so a rethrown
                // exception would go unseen; deactivating the observer takes its place.
                IsInvalid = true;
                return false;
            }
            finally
            {
                Interlocked.Decrement(ref PendingNotifications);
            }
        }
    }
}
