using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.Services.Logging.Client.ServiceClient
{
    /// <summary>
    ///     Service Client for sending / queuing log messages to the logging service
    /// </summary>
    internal class LoggingServiceClient
    {
        private readonly LoggingConfiguration _configuration;
        private readonly ILoggingServiceConnection _connection;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LoggingServiceClient" /> class.
        /// </summary>
        public LoggingServiceClient(LoggingConfiguration configuration, ILoggingServiceConnection connection)
        {
            PreCondition.AssertNotNull(configuration, nameof(configuration));
            PreCondition.AssertNotNull(connection, nameof(connection));

            _configuration = configuration;
            _connection = connection;
        }

        /// <summary>
        ///     Writes the message to the logging service.
        /// </summary>
        public void Write(XmlLogMessage xmlLogMessage)
        {
            if (IsMessageAboveAnyThreshold(xmlLogMessage))
            {
                _connection.Write(xmlLogMessage);
            }
        }

        /// <summary>
        ///     Determines whether the specified xml log message passes the configured severity threshold.
        /// </summary>
        private bool IsMessageAboveAnyThreshold(XmlLogMessage xmlLogMessage)
        {
            // The checks are OR-ed, so the most permissive of the global, activity and channel
            // thresholds decides. For example, a Debug message passes if its channel threshold is
            // Debug, even when the global threshold is Error.
            return DoesMessagePassConfiguredThreshold(xmlLogMessage) ||
                   DoesMessagePassActivityThreshold(xmlLogMessage) ||
                   DoesMessagePassChannelThreshold(xmlLogMessage);
        }

        private bool DoesMessagePassConfiguredThreshold(XmlLogMessage xmlLogMessage)
        {
            // This relies on the Severity enum values rising with severity.
            return (int)xmlLogMessage.Severity >= (int)_configuration.SeverityThreshold;
        }

        private static bool DoesMessagePassActivityThreshold(XmlLogMessage xmlLogMessage)
        {
            // A null activity or a null threshold means this check does not apply, rather than
            // passing.
            Severity? activityThreshold = xmlLogMessage.ActivityId?.SeverityThreshold;
            return activityThreshold != null &&
                   xmlLogMessage.Severity >= activityThreshold;
        }

        private bool DoesMessagePassChannelThreshold(XmlLogMessage xmlLogMessage)
        {
            Severity? channelThreshold = _configuration.GetChannelSeverityThreshold(xmlLogMessage.ChannelName);
            return channelThreshold != null &&
                   xmlLogMessage.Severity >= channelThreshold;
        }
    }
}
