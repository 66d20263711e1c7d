/*
 * Notifies registered observers in parallel and waits for them for a bounded time. Notify starts
 * one task per matching container and waits up to the largest timeout among the tracked tasks. It
 * then flags containers whose tasks are still running as invalid, calls RemoveInvalidObservers,
 * and finally logs and rethrows any collected task exceptions. A fresh TaskInfos holds the tracked
 * tasks and the shared timeout for each call, and every container created by AddObserver gets this
 * handler as its logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public sealed class TaskParallelObserverHandler<TSubject, TObserver> : ObserverHandlerBase<TSubject, TObserver>
    {
        /// <summary>
        /// The order matters: observers flagged by failed starts or timeouts must be marked before
        /// RemoveInvalidObservers runs, and exceptions are thrown last so that cleanup is already
        /// done when the caller sees them.
        /// </summary>
        public override void Notify(TSubject data)
        {
            var taskInfo = StartNotification(data);
            WaitUntilNotified(taskInfo);
            HandleNotFinishedTasks(taskInfo);
            RemoveInvalidObservers();
            HandleTaskExceptions(taskInfo);
        }

        private TaskInfos StartNotification(TSubject data)
        {
            var taskInfo = new TaskInfos();
            // Only containers of the task-parallel type are notified, and ToList makes the loop
            // work on a fixed set.
            Observers
                .OfType<TaskParallelObserverInfoContainer<TSubject>>()
                .ToList()
                .ForEach(observer =>
                {
                    // A filter or start that throws deactivates only that observer, and the
                    // remaining observers are still notified.
                    try
                    {
                        taskInfo.StartNotification(observer, data);
                    }
                    catch (Exception e)
                    {
                        Log(
                            () =>
                                "Start of notification of failed. Observer gets deactivated!",
                            d =>
                                d
                                .Add("Exception", e)
                                .Add("Observer", observer)
                                .Add("Subjects", data),
                            Severity.Warning);
                        observer.IsInvalid = true;
                    }
                });

            return taskInfo;
        }

        private static void WaitUntilNotified(TaskInfos taskInfo)
        {
            // When there are no tracked tasks, for example because every observer has a zero
            // timeout or is filtered out, there is nothing to wait for.
            if (!taskInfo.WaitTasks.Any())
            {
                return;
            }

            try
            {
                // Waits until all tracked tasks complete or the shared timeout passes; on timeout
                // Wait just returns false, while a faulted task makes it throw.
                Task.WhenAll(taskInfo.WaitTasks.Select(t => t.NotificationTask).ToArray()).Wait(taskInfo.Timeout);
            }
            catch (AggregateException)
            {
                // Failed tasks are reported later by HandleTaskExceptions.
            }
        }

        private void HandleNotFinishedTasks(TaskInfos taskInfo)
        {
            // IsCompleted is also true for faulted tasks, so only tasks still running count here;
            // those tasks keep running, but their observers are flagged invalid.
            var notFinished = taskInfo.WaitTasks.Where(t => !t.NotificationTask.IsCompleted).ToList();

            if (!notFinished.Any())
                return;

            Log(
                () =>
                    "Notification of some observers not finished in expected timeout. Observers get deactivated!",
                d => d
                    .Add("Timeout", taskInfo.Timeout)
                    .Add("Observers", notFinished.Select(n => n.InfoContainer))
                    .Add("Subjects", notFinished.Select(n => n.Data))
                    .Add("Timeouts", notFinished.Select(n => n.InfoContainer.NotificationTimeout)),
                Severity.Warning);

            notFinished
                .ForEach(n =>
                {
                    n.InfoContainer.IsInvalid = true;
                });
        }

        private void HandleTaskExceptions(TaskInfos taskInfo)
        {
            // A non-null Exception means the task faulted; tasks left untracked because of a zero
            // timeout never reach this check.
            var errorTasks = taskInfo.WaitTasks.Where(t => t.NotificationTask.Exception != null).ToList();

            if (!errorTasks.Any())
                return;

            Log(
                () =>
                    "Observer notification finished with exception(s).",
                d =>
                {
                    // Numbering starts at 1 and pairs each observer with its exception, so two
                    // failures give the keys Observer_1, Exception_1, Observer_2 and Exception_2.
                    uint index = 0;
                    errorTasks
                        .ForEach(errorTask =>
                        {
                            index++;
                            d = d
                            .Add($"Observer_{index}", errorTask.InfoContainer.Target)
                            .Add($"Exception_{index}", errorTask.NotificationTask.Exception);
                        });
                },
                Severity.Warning);

            // The inner exceptions of all faulted tasks are flattened into one list, so the thrown
            // AggregateException holds them directly rather than nesting aggregates.
            var exceptions = errorTasks.Aggregate(new List<Exception>(), (list, item) =>
            {
                list.AddRange(item.GetExceptions());
                return list;
            });
            throw new AggregateException(exceptions);
        }

        /// <summary>
        /// Wraps the registration in a task-parallel container, passing this handler as the logger
        /// that the container reports through.
        /// </summary>
        protected override void AddObserver(
            object target,
            TimeSpan notificationTimeout,
            NotifyObserver<TSubject> closure,
            Predicate<TSubject> filter)
        {
            AddObserverInfoContainer(
                new TaskParallelObserverInfoContainer<TSubject>(target, closure, filter, notificationTimeout, this));
        }

        private sealed class TaskInfos
        {
            public TimeSpan Timeout { get; private set; }

            public List<TaskInfo> WaitTasks { get; }

            public TaskInfos()
            {
                Timeout = TimeSpan.Zero;
                WaitTasks = new List<TaskInfo>();
            }

            private void AddTaskInfo(
                TimeSpan timeout,
                Task task,
                TaskParallelObserverInfoContainer<TSubject> observer,
                TSubject data)
            {
                // A notification with a timeout of zero or less has already been started but is
                // not tracked, so it is never waited for and never checked for lateness or
                // exceptions.
                if (timeout.TotalMilliseconds <= 0)
                {
                    return;
                }
                // Timeout starts at zero and only grows. For example, timeouts of 100 ms and 250
                // ms give a shared wait of 250 ms for both tasks.
                Timeout = timeout > Timeout ? timeout : Timeout;
                WaitTasks.Add(new TaskInfo(task, observer, data));
            }

            public void StartNotification(
                TaskParallelObserverInfoContainer<TSubject> observer,
                TSubject data)
            {
                // If the filter rejects the subject, NotifyAsync is never called and no task is
                // created.
                if (observer.Filter(data))
                {
                    AddTaskInfo(
                        observer.NotificationTimeout,
                        observer.NotifyAsync(data),
                        observer,
                        data);
                }
            }

            internal sealed class TaskInfo
            {
                public Task NotificationTask { get; }
                public TaskParallelObserverInfoContainer<TSubject> InfoContainer { get; }
                public TSubject Data { get; }

                public IReadOnlyList<Exception> GetExceptions()
                {
                    // Returns an empty list for tasks without an exception, so the aggregation can
                    // add every result without checking it first.
                    return NotificationTask.Exception?.InnerExceptions == null
                        ? new List<Exception>()
                        : NotificationTask.Exception?.InnerExceptions.ToList();
                }

                public TaskInfo(Task task, TaskParallelObserverInfoContainer<TSubject> infoContainer, TSubject data)
                {
                    NotificationTask = task;
                    InfoContainer = infoContainer;
                    Data = data;
                }
            }
        }
    }
}
