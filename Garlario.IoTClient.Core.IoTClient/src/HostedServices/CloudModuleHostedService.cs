/*
 * Ties the cloud module's connection to the host's lifetime: starting the host begins connecting
 * to the cloud in the background, and stopping the host disconnects. The same singleton
 * ICloudModule is used for both calls, so the disconnect acts on the connection that the start
 * opened.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Garlario.IoTClient.Core.Contracts;

namespace Garlario.IoTClient.Core.IoTClient.HostedServices;

public class CloudModuleHostedService : IHostedService
{
    private readonly ICloudModule _cloudModule;
    public CloudModuleHostedService(ICloudModule cloudModule)
    {
        _cloudModule = cloudModule;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // StartNew with an async lambda returns a Task<Task>. Returned without Unwrap, it lets the
        // host see start as complete once the lambda reaches its first await. Startup is therefore
        // not held up by the connection, and any exceptions from it stay in the inner task.
        return Task.Factory.StartNew(async () =>
        {
            await _cloudModule.ConnectToCloudAsync();
        }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        // Unlike connecting, the inner task is unwrapped so the host's stop waits for
        // DisconnectFromCloudAsync to finish.
        return Task.Factory.StartNew(async () =>
        {
            await _cloudModule.DisconnectFromCloudAsync();
        }, cancellationToken, TaskCreationOptions.None, TaskScheduler.Default).Unwrap();
    }
}
