/*
 * Keeps the list of observer registrations that a derived handler walks when it notifies. Every
 * public AddObserver overload funnels into one abstract hook, and the derived class hands the
 * finished registration back through AddObserverInfoContainer. Removal never edits the bag in
 * place: it builds a filtered copy under _observerLock and swaps the Observers reference. Log
 * messages pass through an optional channel that can be set after construction.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    /// <summary>
    ///     Implements core features of <see cref="IObserverHandler{TSubject,TObserver}" />
    ///     Offers means to delegate notifications (<see cref="AddObserverInfoContainer" />)
    ///     Concrete realizations iterate over the observers' closures
    /// </summary>
    public abstract class ObserverHandlerBase<TSubject, TObserver> : IObserverHandler<TSubject, TObserver>, IObserverLogging
    {
        #region Private Members

        private readonly object _observerLock = new object();
        private ILoggingChannel _loggingChannel;

        #endregion

        #region Ctor

        protected ObserverHandlerBase()
        {
            // to not create an endless loop with the hh wrappers
            _loggingChannel = null;

            lock (_observerLock) {
                Observers = new ConcurrentBag<ObserverInfoContainerBase<TSubject>>();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Its setter is private because removal replaces the whole bag. A caller that read the
        /// property earlier keeps iterating the old bag, not the new one.
        /// </summary>
        protected ConcurrentBag<ObserverInfoContainerBase<TSubject>> Observers { get; private set; }

        #endregion
        #region IObserverHandler

        public abstract void Notify(TSubject data);

        public void AddObserver(TObserver target, TimeSpan notificationTimeout, NotifyObserver<TSubject> closure)
        {
            // The registration is keyed on the target argument, so removing by observer matches
            // the observer it was registered with.
            AddObserver((object)target, notificationTimeout, closure, data => true);
        }

        public void AddObserver(TObserver target, TimeSpan notificationTimeout, NotifyObserver<TSubject> closure, Predicate<TSubject> filter)
        {
            AddObserver((object)target, notificationTimeout, closure, filter);
        }

        /// <summary>
        /// Uses the delegate's own Target as the registration key. For a static method this is
        /// null, so RemoveObserver(TObserver) cannot tell such registrations apart, but
        /// RemoveObserver(closure) still can.
        /// </summary>
        public void AddObserver(NotifyObserver<TSubject> closure, TimeSpan notificationTimeout)
        {
            AddObserver(closure.Target, notificationTimeout, closure, data => true);
        }

        public void SetLoggingChannel(ILoggingChannel loggingChannel)
        {
            _loggingChannel = loggingChannel;
        }

        /// <summary>
        /// Until SetLoggingChannel is called, or after it is given null, messages are silently
        /// dropped by the null-conditional call.
        /// </summary>
        public void Log(Func<string> messageProvider, Action<IDataBuilder> dataProvider, Severity severity)
        {
            _loggingChannel?.Log(messageProvider, dataProvider, severity);
        }

        /// <summary>
        /// A derived class decides what kind of container to create for a registration, and stores
        /// it through AddObserverInfoContainer.
        /// </summary>
        protected abstract void AddObserver(object target, TimeSpan notificationTimeout, NotifyObserver<TSubject> closure, Predicate<TSubject> filter);

        protected void AddObserverInfoContainer(ObserverInfoContainerBase<TSubject> container)
        {
            lock (_observerLock) {
                Observers.Add(container);
            }
        }

        /// <summary>
        /// Counts duplicates: the same observer added twice with different filters gives 2. The
        /// static Equals also compares null targets safely.
        /// </summary>
        public int ObserverRegistrationCount(TObserver target)
        {
            lock (_observerLock) {
                return Observers.Count(o => Equals(o.Target, target));
            }
        }

        public int ObserverRegistrationCount(NotifyObserver<TSubject> closure)
        {
            lock (_observerLock) {
                // Delegate equality compares both the target and the method, so two lambdas with
                // the same body are still different closures.
                return Observers.Count(o => o.Closure.Equals(closure));
            }
        }

        public void RemoveObserver(TObserver target)
        {
            lock (_observerLock) {
                // ConcurrentBag cannot remove a chosen item, so a filtered copy replaces it.
                // Removing a target that was never added leaves an equal copy.
                Observers = new ConcurrentBag<ObserverInfoContainerBase<TSubject>>(Observers.Where(o => !Equals(o.Target, target)));
            }
        }

        public void RemoveObserver(NotifyObserver<TSubject> closure)
        {
            lock (_observerLock) {
                Observers = new ConcurrentBag<ObserverInfoContainerBase<TSubject>>(Observers.Where(o => !o.Closure.Equals(closure)));
            }
        }

        public void RemoveObservers()
        {
            lock (_observerLock) {
                Observers = new ConcurrentBag<ObserverInfoContainerBase<TSubject>>();
            }
        }

        /// <summary>
        /// Drops only registrations whose IsInvalid flag has been set. Those registrations stay
        /// listed, and can be counted, until this runs.
        /// </summary>
        protected void RemoveInvalidObservers()
        {
            lock (_observerLock) {
                Observers = new ConcurrentBag<ObserverInfoContainerBase<TSubject>>(Observers.Where(o => !o.IsInvalid));
            }
        }

        #endregion
        public int PendingNotifications
        {
            get {
                lock (_observerLock) {
                    // Reports the largest backlog, not the sum. For containers with 2, 0 and 5
                    // pending, this returns 5; with no observers it returns 0.
                    return Observers.Aggregate(0, (m, o) => Math.Max(m, o.GetPendingNotifications()));
                }
            }
        }
    }
}
