/*
 * Creates reporting channels from a database location, and the factory itself is disposed
 * asynchronously.
 */
using System;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public interface IReportingFactory : IAsyncDisposable
    {
        IReporting CreateReportingChannel(string databaseLocation);
    }
}
