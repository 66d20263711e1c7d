/*
 * Reports one message synchronously through a disposable channel and returns its ReportResult.
 */
using System;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public interface IReporting : IDisposable
    {
        ReportResult Report(ReportingMessage reportingMessage);
    }
}
