using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.Core.Reporting
{
    /// <summary>
    ///     Core reporting service interface.
    /// </summary>
    public interface ICoreReportingService
    {
        /// <summary>
        ///     Reports the provided message.
        /// </summary>
        /// <param name="reportingMessage">The reporting message.</param>
        /// <returns>A ReportingResult indicating the result of the report.</returns>
        ReportResult Report(ReportingMessage reportingMessage);
    }
}
