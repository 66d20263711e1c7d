/*
 * Exposes two gRPC calls for remote update packages, backed by the monitor service and the message
 * bus. OnReadyToUpdatePackageEvent is a server stream that stays open for the life of the call. It
 * first sends the monitor's package if that package is in StandBy. It then polls the monitor every
 * 500 ms, pushes the current package whenever the monitor reports it ready, and publishes
 * NotifiedRemoteUpdatePackage after each push. InstallPackage turns a client request into an
 * InstallRemoteUpdatePackage bus message and replies InProgress, leaving the actual install to
 * subscribers of that message.
 */
using Grpc.Core;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services;
using Garlario.MAP.Contracts.Services.Logging;
using Empty = Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.Empty;
using RemoteUpdatePackage = Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.RemoteUpdatePackage;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.GrpcServices;

public class RemoteUpdateGrpcService : Common.Grpc.Contracts.RemoteUpdate.RemoteUpdateGrpcService.RemoteUpdateGrpcServiceBase
{
    /// <summary>
    /// Polling interval in milliseconds between checks of the monitor's ready flag.
    /// </summary>
    private const int DelayToMonitorReadyToInstallPackage = 500;
    private readonly IMessageBus _messageBus;
    private readonly ILoggingChannel _loggingChannel;
    private readonly IMonitorRemoteUpdateService _monitorRemoteUpdateService;

    /// <summary>
    /// Remote update gRPC service for remote update package handling.
    /// </summary>
    public RemoteUpdateGrpcService(IMessageBus messageBus, IMonitorRemoteUpdateService monitorRemoteUpdateService,
        ILoggingChannelFactory channelFactory)
    {
        _messageBus = messageBus;
        _monitorRemoteUpdateService = monitorRemoteUpdateService;
        _loggingChannel = channelFactory.CreateChannel(typeof(RemoteUpdateGrpcService));
    }

    /// <summary>
    /// gRpc call for server response remote update package is ready to install.
    /// </summary>
    public override async Task OnReadyToUpdatePackageEvent(Empty request,
        IServerStreamWriter<RemoteUpdatePackage> responseStream, ServerCallContext context)
    {
        var currentPackage = _monitorRemoteUpdateService.GetPackage();
        // A package already in StandBy is sent once on connect, so a client joining late still
        // learns of it before polling begins; the outgoing status is always Unknown, whatever the
        // domain status.
        if (currentPackage.Status == RemoteUpdateStatus.StandBy)
        {
            await responseStream.WriteAsync(new RemoteUpdatePackage
            {
                Id = currentPackage.Id,
                Name = currentPackage.Name ?? string.Empty,
                Version = currentPackage.Version ?? string.Empty,
                Status = UpdateStatus.Unknown
            });
        }

        // Loops until the client disconnects or the call is cancelled; the stream completes only
        // when this method returns.
        while (!context.CancellationToken.IsCancellationRequested)
        {
            // Nothing here clears IsPackageReadyToUpdate, so the package is written again on every
            // tick for as long as the monitor keeps reporting ready.
            if (!context.CancellationToken.IsCancellationRequested &&
                _monitorRemoteUpdateService.IsPackageReadyToUpdate && responseStream != null)
            {
                var package = _monitorRemoteUpdateService.CurrentPackage;
                await responseStream.WriteAsync(new RemoteUpdatePackage
                {
                    Id = package.Id,
                    Name = package.Name ?? string.Empty,
                    Version = package.Version ?? string.Empty,
                    Status = UpdateStatus.Unknown
                });
                // The bus message carries the domain package, not the gRPC copy, so subscribers
                // see the original Name and Version, including nulls.
                _messageBus.Publish("NotifiedRemoteUpdatePackage", package);
                _loggingChannel.Log(() => "Successfully notified remote update Package is available to client",
                    Severity.Informational);
            }

            // Cancellation is seen only at the next loop check, up to 500 ms after it happens.
            await Task.Delay(DelayToMonitorReadyToInstallPackage);
        }
    }

    /// <summary>
    /// gRpc call for install remote updated package.
    /// </summary>
    public override async Task<Common.Grpc.Contracts.RemoteUpdate.Response> InstallPackage(
        RemoteUpdatePackage request, ServerCallContext context)
    {
        // An already-cancelled call publishes nothing and is answered Failed.
        if (!context.CancellationToken.IsCancellationRequested)
        {
            // InProgress means only that the install message was published; it does not mean the
            // install has finished.
            await Task.Run(() => { InstallPackage(request); });
            return new Common.Grpc.Contracts.RemoteUpdate.Response { Status = UpdateStatus.InProgress };
        }

        _loggingChannel.Log(() => "Could not able to install, installation of Package failed", Severity.Informational);
        return new Common.Grpc.Contracts.RemoteUpdate.Response { Status = UpdateStatus.Failed };
    }

    private void InstallPackage(RemoteUpdatePackage request)
    {
        // Only the request's Id is carried over; Name and Version are dropped, and the status is
        // set to InProgress.
        var package = new Services.Domain.RemoteUpdatePackage(request.Id, RemoteUpdateStatus.InProgress);

        _messageBus.Publish("InstallRemoteUpdatePackage", package);
        _loggingChannel.Log(() => "Successfully published a message to install Package", Severity.Informational);
    }
}
