/*
 * Checks that an alias update arriving from the cloud overwrites the stored alias only when it is
 * newer than the alias the client last reported. The test sets an alias through the gRPC
 * configuration call and reads the PropertyUpdate the client published inside a ReportingMessage
 * to learn its LastUpdatedOn. It then publishes PropertyUpdate messages on the bus for
 * PropertyUpdateHostedService, which writes to the SQLite file that StoredAlias reads back through
 * a fresh context.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.Core.IoTClient.HostedServices;
using Garlario.IoTClient.ReportingModule.Contracts;
using Api = CoreConfiguration;

namespace Garlario.IoTClient.Configuration.Tests;

public sealed class PropertyUpdateTests : IDisposable
{
    private readonly ConfigurationClient _client = new();

    public void Dispose() => _client.Dispose();

    [Fact]
    public async Task ANewerAliasFromTheCloudReplacesTheStoredOneAndAnOlderOneDoesNot()
    {
        // With Pooling=false, no pooled SQLite connection keeps the database file open after the
        // test.
        var services = new ServiceCollection()
            .AddDbContext<ConfigurationDbContext>(options => options.UseSqlite($"Data Source={_client.DatabaseFile};Pooling=false"))
            .BuildServiceProvider();
        await new PropertyUpdateHostedService(services, _client.Bus, NullLogging.Factory).StartAsync(CancellationToken.None);
        await _client.Grpc.SetConfigurations(new Api.ConfigurationRequest { Alias = "Lab 1" }, null!);
        var sent = JsonSerializer.Deserialize<PropertyUpdate>(((ReportingMessage)_client.Published.Single(p => p.Topic == "ReportingMessage").Message).Payload)!;

        // One minute before the reported timestamp, so this update counts as older. The fixed
        // delay gives the handler time to act before the test checks that the alias is unchanged.
        Receive(sent.LastUpdatedOn.AddMinutes(-1), "Old name");
        await Task.Delay(200);
        Assert.Equal("Lab 1", StoredAlias());

        Receive(DateTimeOffset.UtcNow, "Cloud name");
        // The newer update is handled asynchronously, so the test polls for up to 30 seconds
        // instead of reading once.
        Assert.True(SpinWait.SpinUntil(() => StoredAlias() == "Cloud name", 30000));
    }

    private void Receive(DateTimeOffset lastUpdatedOn, string alias) =>
        _client.Bus.Publish("PropertyUpdate", JsonSerializer.Serialize(new PropertyUpdate { LastUpdatedOn = lastUpdatedOn, Type = "Alias", Value = alias }));

    private string? StoredAlias()
    {
        using var context = _client.NewContext();
        return context.Configurations.Single().Alias;
    }
}
