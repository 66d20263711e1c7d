using System.Collections.Generic;

namespace Garlario.MAP.Contracts.Services.Logging
{
    /// <summary>
    ///     Container for See <see cref="ActivityNotificationData" />
    /// </summary>
    public class ActivityNotificationData
    {
        public enum NotificationReason
        {
            OnStart,
            OnEnd
        }

        /// <summary>
        /// Reason and Id are fixed at construction; the factory methods below are the usual way to
        /// create instances.
        /// </summary>
        public ActivityNotificationData(ActivityId id, NotificationReason reason)
        {
            Reason = reason;
            Id = id;
        }

        public ActivityId Id { get; }

        public NotificationReason Reason { get; }

        /// <summary>
        ///     <para>Notification while starting an activity (also called when entering a state)</para>
        ///     <para>Wraps an <see cref="Activity" /> start notification</para>
        /// </summary>
        public static ActivityNotificationData OnStartNotification(ActivityId id)
        {
            return new ActivityNotificationData(id, NotificationReason.OnStart);
        }

        /// <summary>
        ///     <para>Notification while finishing an activity (also called while exiting a state)</para>
        ///     <para>Wraps an <see cref="Activity" /> end notification</para>
        /// </summary>
        public static ActivityNotificationData OnEndNotification(ActivityId id)
        {
            return new ActivityNotificationData(id, NotificationReason.OnEnd);
        }

        public override string ToString()
        {
            return $"{Reason}({Id})";
        }
    }

    public sealed class ActivityTags : Dictionary<string, string>
    {
        /// <summary>
        /// The capacity is set to the number of pairs; a duplicate key makes Add throw an
        /// ArgumentException.
        /// </summary>
        public ActivityTags(params (string Key, string Value)[] tags)
            : base(tags.Length)
        {
            foreach (var tag in tags) {
                // Tuples are deconstructed so the element names Key and Value do not need to match
                // at the call site.
                var (key, value) = tag;
                Add(key, value);
            }
        }
    }
}
