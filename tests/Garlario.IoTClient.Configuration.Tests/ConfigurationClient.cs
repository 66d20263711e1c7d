/*
 * Builds the configuration services over a SQLite file unique to each instance, with the database
 * migrated on creation. The services are connected to each other through one message bus. Tests
 * drive the gRPC services and read results from the exposed context, configuration and Published
 * list. Published records, in order, every message on four topics.
 */
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.IoTClient.Core.Configuration;
using Garlario.IoTClient.Core.Configuration.CustomConfigurations;
using Garlario.IoTClient.Core.Configuration.GrpcServices;
using Garlario.IoTClient.Core.Configuration.MessageHandlers;
using Garlario.IoTClient.Core.Configuration.Services;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.Dal.Repositories;
using Stubs.Registry;

namespace Garlario.IoTClient.Configuration.Tests;

/// <summary>
/// The configuration services as the host's ServiceRegistry/Application join them, on a temporary SQLite file and the message bus.
/// </summary>
public sealed class ConfigurationClient : IDisposable
{
    /// <summary>
    /// A new GUID per instance gives each test its own database file.
    /// </summary>
    public readonly string DatabaseFile = Path.Combine(Path.GetTempPath(), $"configurations-{Guid.NewGuid():N}.db");
    /// <summary>
    /// The bus type is loaded by name, and its constructor may be non-public because nonPublic is
    /// true.
    /// </summary>
    public readonly IMessageBus Bus = (IMessageBus)Activator.CreateInstance(
        Assembly.Load("Garlario.IoTClient.Core.MessageBus").GetType("Garlario.IoTClient.Core.MessageBus.MessageBus")!, true)!;
    public readonly List<(string Topic, object Message)> Published = new();
    public readonly IConfigurationRoot Configuration;
    public readonly ConfigurationDbContext Context;
    public readonly ConfigurationService Service;
    public readonly ConfigurationGrpcService Grpc;
    public readonly ClientRegistrationGrpcService Registration;

    public ConfigurationClient(string cloudServicesHostname = "digital.cloud.example")
    {
        // The refreshable source comes first, and the fixed keys are added after it. Tests read
        // the saved IoTClient:Configuration values back through this root.
        Configuration = new ConfigurationBuilder().Add(new RefreshableConfigurationSource()).AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Configurations:ConnectionTestUri"] = "http://127.0.0.1:9/",
            ["CloudServicesHostname"] = cloudServicesHostname,
            ["RegistrationPath"] = Stubs.RegistrationServer.RegistrationServer.RegistrationPath,
        }).Build();
        Context = NewContext();
        // Migrate creates the schema in the new file before any service uses it.
        Context.Database.Migrate();
        var logging = NullLogging.Factory;
        var settings = new ClientConfigurationProvider(logging, Configuration, new WebProxyFactory(),
            Options.Create(new AppSettingsConfigurations { HttpStatusCodesWhitelist = [200] }));
        var status = new ConnectionStatusService(settings, logging, Bus, new HttpClientFactory(), new HttpClientHandlerFactory());
        // The registry passed in is empty, so any lookup of an installed product finds nothing.
        Service = new ConfigurationService(logging, new ConfigurationRepository(Context, logging), Bus, [new AliasMessageHandler(Bus)], status, Configuration, new InMemoryRegistryService());
        Grpc = new ConfigurationGrpcService(Service, logging, new SystemWebProxyProvider(Configuration, new WebRequestWrapper()), new SemaphoreSlimWrapperFactory());
        Registration = new ClientRegistrationGrpcService(new RegistrationService(settings, Service, logging, new RegistrationHttpClient(Configuration), Bus), Service);
        foreach (var topic in new[] { "ReconnectToCloud", "ReportingMessage", "AuthenticationCloudRefresh", "ShutdownIoTClient" })
        {
            // foreach gives each iteration its own topic variable, so every handler records the
            // topic it was subscribed to.
            Bus.Subscribe(topic, message => Published.Add((topic, message)));
        }
    }

    public ConfigurationDbContext NewContext() =>
        new(new DbContextOptionsBuilder<ConfigurationDbContext>().UseSqlite($"Data Source={DatabaseFile};Pooling=false").Options);

    public void Dispose()
    {
        // The shared context is disposed before the file is deleted.
        Context.Dispose();
        File.Delete(DatabaseFile);
    }
}
