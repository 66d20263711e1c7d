using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;
using Garlario.MAP.Contracts.Services.Logging.ObserverHandler;

namespace Garlario.MAP.Contracts.Services.Logging
{
    /// <summary>
    ///     Defines the 'unit/activity of work'
    ///     With APIs to
    ///     * Notify registered observers of activity changes
    ///     * Error handling
    ///     * Navigating up/down the hierarchy of 'activities'
    /// </summary>
    public static class Activity
    {
        #region Observers

        /// <summary>
        ///     The ObserverHandler holds a list of ObserverHandlerBase. Several instances
        ///     of ObserverHandlerBase allow re-registering the same observer with different
        ///     parameters (e.g. same observer listens for start and end of activities)
        ///     Actions can remove all ObserverHandlerBase of a given observer
        /// </summary>
        private static readonly IObserverHandler<ActivityNotificationData, IActivityObserver> ActivityObserver =
            new TaskParallelObserverHandler<ActivityNotificationData, IActivityObserver>();

        #endregion Observers

        #region LoggingChannel

        private static ILoggingChannel _loggingChannel;

        #endregion LoggingChannel

        #region Conditional Trace

        /// <summary>
        /// Compiled out of non-DEBUG builds together with its arguments, so the condition delegate
        /// is never evaluated in release.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertPotentialIssue(
            [NotNull] Func<bool> errorCondition, string issue) {
            // The condition is evaluated before any stack trace is captured, so the cost of a
            // trace is paid only when an issue is reported.
            if (!errorCondition())
                return;

            // A missing or unavailable logging channel must not turn a diagnostic check into a
            // failure of the caller.
            try {
                var trace = $"\n{TraceString(new StackTrace(true))}";
                // The message is built lazily inside the delegate, so the channel decides whether
                // the concatenation happens at all.
                _loggingChannel?.Log(
                    () => "PotentialIssue: " + issue + trace, Severity.Warning);
            }
            catch (LoggingUnavailableException) {
            }

            // Takes frames 1 to 8, skipping frame 0 (this method itself); frames beyond the stack
            // depth come back null and render as " // ---".
            string TraceString(StackTrace trace) {
                return string.Join(
                    "\n",
                    Enumerable.Range(1, 8)
                        .Select(i => ToStringRepresentation(trace.GetFrame(i))));
            }
        }

        #endregion Conditional Trace

        /// <summary>
        ///     a reference to current activity
        /// </summary>
        /// <remarks>
        ///     Needed in order to avoid recursion. Activity.Current is accessed to trace activity changes.
        ///     But when assigning to AsyncLocal.Value, the activity notification observer will be called.
        ///     This in turn accesses Activity.Current (tracing as signed in -> dependency injection -> call factory to create instance -> tracing)
        ///     which would be another assignment to AsyncLocal.Value calling the observer again. This never ends...
        /// </remarks>
        private static readonly AsyncLocal<ActivityId> CurrentActivityId = new AsyncLocal<ActivityId>();

        public static ActivityId Current
        {
            // Never returns null: a flow that has not started an activity sees ActivityId.None.
            get { return CurrentActivityId.Value ?? ActivityId.None; }
            // Assigning an AsyncLocal only affects the current execution context and contexts
            // forked from it afterwards, not the caller's.
            private set { CurrentActivityId.Value = value; }
        }

        public static void SetLoggingChannel(ILoggingChannel loggingChannel)
        {
            // The same channel is handed to the observer handler, so handler errors are reported
            // through it as well.
            _loggingChannel = loggingChannel;
            ActivityObserver.SetLoggingChannel(_loggingChannel);
        }

        public static void AddObserver([NotNull] IActivityObserver observer, TimeSpan notificationTimeout)
        {
            PreCondition.AssertNotNull(observer, nameof(observer));

            // The default filter accepts every notification.
            ActivityObserver.AddObserver(observer, notificationTimeout, observer.Notify, d => true);
        }

        public static void AddObserver(
            [NotNull] IActivityObserver observer, TimeSpan notificationTimeout, Predicate<ActivityNotificationData> filter)
        {
            PreCondition.AssertNotNull(observer, nameof(observer));
            PreCondition.AssertNotNull(filter, nameof(filter));

            ActivityObserver.AddObserver(observer, notificationTimeout, observer.Notify, filter);
        }

        public static void RemoveObserver([NotNull] IActivityObserver observer)
        {
            // Removes every registration of this observer, whatever filter or timeout it was added
            // with.
            ActivityObserver.RemoveObserver(observer);
        }

        internal static void RemoveObservers()
        {
            ActivityObserver.RemoveObservers();
        }

        #region Internal

        internal static void StartInternal(
            [NotNull] ActivityId parentId, [NotNull] string name, IReadOnlyDictionary<string, string> tags,
            [CanBeNull] object context)
        {
            // A null tags dictionary is replaced by an empty one, so ActivityId always receives a
            // non-null collection.
            Current = new ActivityId(parentId, name, tags ?? new Dictionary<string, string>(), context);
            // Current is set before observers are notified, so the start notification carries the
            // new activity.
            ActivityObserver.Notify(ActivityNotificationData.OnStartNotification(Current));
        }

        /// <summary>
        /// The caller passes in the activity that was current before the start, since Current now
        /// holds the inner one.
        /// </summary>
        internal static void EndInternal(ActivityId outerActivityId)
        {
            try {
                // The end notification reports the activity that is ending, so it must be sent
                // before Current is restored.
                ActivityObserver.Notify(ActivityNotificationData.OnEndNotification(Current));
            }
            finally {
                // Restored in finally so that an exception from an observer cannot leave the inner
                // activity as current.
                Current = outerActivityId; // restore parent request context
            }
        }

        #endregion Internal

        /// <summary>
        /// Reports the highest backlog of any single observer, not a total over all observers.
        /// </summary>
        public static int PendingNotifications => ActivityObserver.PendingNotifications;

        #region Local functions - part of the StackTrace generation

        /// <summary>
        ///     Returns type information of the form @"System.Int32"
        /// </summary>
        internal static string ToFullName(Type type)
        {
            // A null type yields "." since both null-conditional parts become empty.
            return type?.Namespace + "." + type?.Name;
        }

        /// <summary>
        ///     Returns a string of the form @"  at classname.methodname"
        /// </summary>
        internal static string ToMethodOrEmpty(MemberInfo method)
        {
            if (method == null)
                return string.Empty;

            return "  at " + ToFullName(method.DeclaringType) + "." + method.Name;
        }

        /// <summary>
        ///     Returns a string of the form <code>@" in Foo.cs"</code>
        /// </summary>
        internal static string ToFileNameOrEmpty(string name)
        {
            if (name == null)
                return string.Empty;

            return " in " + Path.GetFileName(name);
        }

        /// <summary>
        ///     Returns a string of the form <code>@":line 33"</code>
        /// </summary>
        internal static string ToLineNumberOrEmpty(int? n)
        {
            // Both null and a line number of 0 (no symbol information) yield an empty string.
            if (!(n > 0))
                return string.Empty;

            return string.Format(":line {0}", n);
        }

        /// <summary>
        ///     Returns a string of the form <code>@"  at Foo.Bar in Example.cs:line 17"</code>
        /// </summary>
        internal static string ToStringRepresentation(StackFrame sf)
        {
            if (sf == null)
                return " // ---";

            return ToMethodOrEmpty(sf.GetMethod()) + ToFileNameOrEmpty(sf.GetFileName()) +
                   ToLineNumberOrEmpty(sf.GetFileLineNumber());
        }

        #endregion
    }
}
