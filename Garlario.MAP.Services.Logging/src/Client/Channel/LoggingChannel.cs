/*
 * Binds a fixed channel name to a LoggingServiceClient and turns each Log call into an
 * XmlLogMessage handed to that client. The overloads without an activity use Activity.Current, and
 * those without data pass null. LogException attaches the exception through the data builder at
 * Error severity. All overloads end in the four-argument Log, which checks its inputs before
 * writing.
 */
using System;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Logging.Client.ServiceClient;

namespace Garlario.MAP.Services.Logging.Client.Channel
{
    /// <summary>
    ///     Implements an instance of a logging channel.
    /// </summary>
    internal class LoggingChannel : ILoggingChannel
    {
        /// <summary>
        /// Shared client that applies the severity thresholds and forwards accepted messages to its
        /// connection.
        /// </summary>
        private readonly LoggingServiceClient _client;
        /// <summary>
        /// Stored on every message this channel writes; the client also uses it to look up a
        /// per-channel threshold.
        /// </summary>
        internal readonly string ChannelName;

        public LoggingChannel(string channelName, LoggingServiceClient client)
        {
            // Null and empty names are both rejected, so every message carries a non-empty channel
            // name.
            if (string.IsNullOrEmpty(channelName))
            {
                throw new ArgumentException("The channel name has to be defined.", nameof(channelName));
            }

            ChannelName = channelName;
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        /// <inheritdoc />
        public void Log(Func<string> messageProvider, Severity severity = Severity.Debug) =>
            Log(messageProvider, Activity.Current, null, severity);

        /// <inheritdoc />
        public void Log(Func<string> messageProvider, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug) =>
            Log(messageProvider, Activity.Current, dataProvider, severity);

        /// <inheritdoc />
        public void Log(Func<string> messageProvider, ActivityId activityId, Severity severity = Severity.Debug) =>
            Log(messageProvider, activityId, null, severity);

        /// <inheritdoc />
        public void Log(Func<string> messageProvider, ActivityId activityId, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug)
        {
            if (messageProvider == null)
            {
                throw new ArgumentNullException(nameof(messageProvider));
            }

            // A null activity is rejected rather than treated as no activity; callers without one
            // pass ActivityId.None.
            if (activityId is null)
            {
                throw new ArgumentNullException(nameof(activityId), "Please use 'ActivityId.None' instead.");
            }

            // The message provider is passed along without being called here; the client drops the
            // message unless its severity reaches the configured, activity or channel threshold.
            _client.Write(
                new XmlLogMessage(
                    ChannelName,
                    messageProvider,
                    activityId,
                    dataProvider,
                    severity));
        }

        /// <inheritdoc />
        public void LogException(Func<string> messageProvider, Exception exception) => Log(
            messageProvider,
            Activity.Current,
            builder => builder.Add(exception, null),
            Severity.Error);
    }
}
