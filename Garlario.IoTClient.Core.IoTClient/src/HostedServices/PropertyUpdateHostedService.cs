/*
 * Keeps the device alias in the local configuration database in step with PropertyUpdate messages
 * from the message bus. StartAsync subscribes the handler. Each message is deserialized to a
 * PropertyUpdate and written only when its LastUpdatedOn is later than the stored AliasModifiedOn,
 * so stale or repeated updates are ignored. Every message gets its own service scope and database
 * context, and failures are logged by the handler instead of being thrown to the bus.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.Domain;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.HostedServices;

public class PropertyUpdateHostedService : IHostedService
{
    private readonly IServiceProvider _serviceProvider;

    private readonly IMessageBus _messageBus;

    private readonly ILoggingChannel _loggingChannel;

    public PropertyUpdateHostedService(IServiceProvider serviceProvider, IMessageBus messageBus, ILoggingChannelFactory loggingChannelFactory)
    {
        ArgumentNullException.ThrowIfNull(serviceProvider);
        ArgumentNullException.ThrowIfNull(messageBus);
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);

        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(PropertyUpdateHostedService));

        _serviceProvider = serviceProvider;
        _messageBus = messageBus;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _messageBus.Subscribe("PropertyUpdate", PropertyUpdateHandler);
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The handler is async void, so the bus cannot await it and receives no exceptions from it;
    /// the catch block below is where failures surface.
    /// </summary>
    private async void PropertyUpdateHandler(object incomingMessage)
    {
        try
        {
            // This service lives for the whole host while the context is scoped. A scope per
            // message gives a fresh context that is disposed when the handler ends.
            using var scope = _serviceProvider.CreateScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<ConfigurationDbContext>();
            // Only the first configuration row is read. An empty table means the device has not
            // been configured yet, so the update is dropped with a warning.
            var localConfiguration = await dbContext.Configurations.FirstOrDefaultAsync();

            if (localConfiguration == null)
            {
                _loggingChannel.Log(() => "Unable to save alias: configuration not set yet.", Severity.Warning);
                return;
            }

            // The message is turned back into text with ToString and parsed as JSON into a
            // PropertyUpdate.
            var incomingProperty = JsonConvert.DeserializeObject<PropertyUpdate>(incomingMessage.ToString());

            // A stored null timestamp accepts any update. Otherwise the lifted comparison is true
            // only when both values exist and the incoming one is later. For example, stored 10:00
            // with incoming 10:05 updates the alias, while incoming 10:00 or an incoming null
            // falls to the else branch.
            if (localConfiguration.AliasModifiedOn == null || localConfiguration.AliasModifiedOn < incomingProperty?.LastUpdatedOn)
            {
                var previousAlias = localConfiguration.Alias;
                localConfiguration.AliasModifiedOn = incomingProperty.LastUpdatedOn;
                localConfiguration.Alias = incomingProperty.Value;
                // The timestamp is saved together with the alias, so the next message is compared
                // against this update.
                dbContext.Update(localConfiguration);
                await dbContext.SaveChangesAsync();
                _loggingChannel.Log(() => $"The Alias was successfully updated from '{previousAlias}' to '{incomingProperty.Value}'", Severity.Informational);
            }
            else
            {
                _loggingChannel.Log(() => $"Unable to save Alias '{incomingProperty.Value}': existing alias is the latest", Severity.Notice);
            }
        }
        catch (Exception ex)
        {
            _loggingChannel.LogException(() => "Saving property update failed", ex);
        }
    }
}
