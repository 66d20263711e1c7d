/*
 * Contract for a notifier that registers observers by target or by closure, with a notification
 * timeout and an optional filter. It counts and removes registrations, exposes pending
 * notifications, takes a logging channel and passes each subject to observers via Notify.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public interface IObserverHandler<TSubject, in TObserver>
    {
        void AddObserver(TObserver target, TimeSpan notificationTimeout, NotifyObserver<TSubject> closure);
        void AddObserver(TObserver target, TimeSpan notificationTimeout, NotifyObserver<TSubject> closure, Predicate<TSubject> filter);
        void AddObserver(NotifyObserver<TSubject> closure, TimeSpan notificationTimeout);

        int ObserverRegistrationCount(TObserver target);
        int ObserverRegistrationCount(NotifyObserver<TSubject> closure);

        void RemoveObserver(TObserver target);
        void RemoveObserver(NotifyObserver<TSubject> closure);
        void RemoveObservers();

        int PendingNotifications { get; }

        void SetLoggingChannel(ILoggingChannel loggingChannel);

        void Notify(TSubject data);
    }
}
