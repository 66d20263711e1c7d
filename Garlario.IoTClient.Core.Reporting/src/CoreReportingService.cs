using System;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Core.Reporting
{
    /// <summary>
    ///     Core reporting service.
    /// </summary>
    public class CoreReportingService : ICoreReportingService
    {
        private readonly IMessageBus _messageBus;
        private readonly IReporting _reporting;

        public CoreReportingService(IMessageBus messageBus, IReporting reporting)
        {
            _messageBus = messageBus;
            _reporting = reporting;

            // Subscribing in the constructor means bus messages can reach Report as soon as
            // construction returns; both fields are assigned first so the handler never sees them
            // unset.
            SubscribeToReportingMessages();
        }

        /// <summary>
        ///     Subscribes to reporting message bus messages
        /// </summary>
        private void SubscribeToReportingMessages()
        {
            // The handler casts without checking, so anything published under "ReportingMessage"
            // that is not a ReportingMessage throws inside the handler; the returned ReportResult
            // is discarded.
            _messageBus.Subscribe(
                "ReportingMessage",
                message => Report((ReportingMessage)message));
        }

        /// <summary>
        ///     Reports the provided message.
        /// </summary>
        /// <param name="reportingMessage">The reporting message.</param>
        /// <returns>A ReportingResult indicating the result of the report.</returns>
        public ReportResult Report([NotNull] ReportingMessage reportingMessage)
        {
            return _reporting.Report(reportingMessage);
        }
    }
}
