/*
 * Cloud connection contract: connect and disconnect each return a bool, and sending a batch of
 * ReportingMessage items returns a list of ReportResult.
 */
using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.Core.Contracts;

public interface ICloudModule
{
    Task<bool> ConnectToCloudAsync();

    Task<bool> DisconnectFromCloudAsync();

    Task<IList<ReportResult>> SendMessageAsync(IList<ReportingMessage> messagesToSend);
}
