/*
 * Tests the IoT client host in three ways. One runs the bootstrapper until the software security
 * check stops it, one calls the integrity check directly, and one composes the web host by hand
 * behind that check to see it serve HTTPS and load plugins. StartDependencyInjection sets up the
 * DI container with the data store in a per-test temporary folder, which Dispose deletes. The
 * hand-composed host gets a free loopback port and a fresh self-signed PFX as its two arguments
 * and uses SQLite files in that folder for both DbContexts. It is started, queried and stopped
 * within the test.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DryIoc.Microsoft.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Core.Configuration;
using Garlario.IoTClient.Core.Configuration.CustomConfigurations;
using Garlario.IoTClient.Core.Configuration.GrpcServices;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.IoTClient;
using Garlario.IoTClient.Core.IoTClient.Bootstrapper;
using Garlario.IoTClient.Core.IoTClient.Extensions;
using Garlario.IoTClient.Core.IoTClient.IntegrityCheck;
using Garlario.IoTClient.Core.IoTClient.Services;
using Garlario.IoTClient.Core.Reporting;
using Garlario.IoTClient.InternalReportingModule.Dal;
using Garlario.IoTClient.SoftwareSecurityModule.Contracts.Exceptions;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.Logging;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Garlario.IoTClient.Host.Tests;

public sealed class HostTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so tests never share this folder.
    /// </summary>
    private readonly DirectoryInfo _temp = Directory.CreateTempSubdirectory("iot-client-host-");

    public void Dispose() => _temp.Delete(true);

    /// <summary>Program.Main's steps. The data folders are CommonApplicationData as coded (/usr/share here): what the run creates there is removed.</summary>
    [Fact]
    public async Task Program_start_logs_its_start_and_stops_at_the_security_gate()
    {
        var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        // Listed deepest first, so children are deleted before their parents.
        string[] created = [Path.Combine(common, "Garlario", "IoT-Client"), Path.Combine(common, "Garlario", "DataStore", "IoT-Client"),
            Path.Combine(common, "Garlario", "DataStore"), Path.Combine(common, "Garlario")];
        // Recorded before the run, so cleanup deletes only folders this run created.
        var existed = created.Select(Directory.Exists).ToArray();
        // Set one second early so that log files written right at the start still pass the time
        // filter despite timestamp rounding.
        var startedAt = DateTime.Now.AddSeconds(-1);
        try
        {
            using (var bootstrapper = new Bootstrapper())
            {
                var moduleRegistry = bootstrapper.Start();
                var application = bootstrapper.CreateApplication();

                // The argument is the port, and the run is expected to end in MainAsync with
                // SoftwareSecurityException.
                await Assert.ThrowsAsync<SoftwareSecurityException>(() => application.MainAsync(["5000"], moduleRegistry));
            }

            // Only files written since the start are searched, so logs from earlier runs cannot
            // satisfy the check.
            var logFiles = Directory.GetFiles(Path.Combine(common, "Garlario", "DataStore", "IoT-Client"), "*", SearchOption.AllDirectories)
                .Where(file => File.GetLastWriteTime(file) >= startedAt);
            Assert.Contains(logFiles, file => File.ReadAllText(file).Contains("Message=\"IoT client is starting\""));
        }
        finally
        {
            // The two parents are removed only when nothing else (another test project) wrote into them.
            foreach (var (folder, index) in created.Select((folder, index) => (folder, index)).Where(f => !existed[f.index] && Directory.Exists(f.folder)))
            {
                try
                {
                    // The first two folders are deleted recursively. The shared parents are
                    // deleted only when empty, because a non-recursive delete of a non-empty
                    // folder throws IOException.
                    Directory.Delete(folder, index < 2);
                }
                catch (IOException)
                {
                    // Another test project wrote into it meanwhile: it stays.
                }
            }
        }
    }

    [Fact]
    public void Integrity_check_does_not_pass_with_the_native_stand_in()
    {
        using var starter = StartDependencyInjection(out _);

        // Check is expected to throw in this test environment rather than pass.
        Assert.Throws<SoftwareSecurityException>(() => new IntegrityCheckService(starter.DiContainer.Resolve<ILoggingChannelFactory>()).Check());
    }

    /// <summary>Composes the host as Application.MainAsync/RunAsync do, with the DbContexts on temporary SQLite files in place of AddDatabase (the gate).</summary>
    [Fact]
    public async Task Host_composed_behind_the_gate_serves_the_welcome_and_the_plugins()
    {
        using var starter = StartDependencyInjection(out var moduleRegistry);
        var loggingChannelFactory = starter.DiContainer.Resolve<ILoggingChannelFactory>();
        // The port comes first and the certificate path second, the order KestrelConfigurator
        // reads them in.
        string[] args = [FreePort().ToString(), CreateCertificateFile()];

        var builder = WebApplication.CreateBuilder(args);
        // The host is built on the bootstrapper's own DryIoc container, so ASP.NET Core resolves
        // what the module registry registered.
        builder.Host.UseServiceProviderFactory(new DryIocServiceProviderFactory(starter.OriginalDryIocContainer));
        builder.ConfigureServices();
        builder.AddServices();
        builder.Services.AddDbContext<ConfigurationDbContext>(options => options.UseSqlite($"Data Source={Path.Combine(_temp.FullName, "configurations.db")}"));
        builder.Services.AddDbContext<ReportingDbContext>(options => options.UseSqlite($"Data Source={Path.Combine(_temp.FullName, "reporting.db")}"));
        builder.AddAuthentications();
        // One instance is both registered as a singleton and chained into the host configuration,
        // so services and configuration lookups share it.
        var initialConfiguration = new ConfigurationBuilder().Add(new RefreshableConfigurationSource()).Build();
        builder.Services.AddSingleton(initialConfiguration);
        builder.Configuration.AddJsonFile(Path.Combine(AppContext.BaseDirectory, "Plugins.json"));
        builder.Configuration.AddConfiguration(initialConfiguration);
        var pluginsPath = Path.Combine(AppContext.BaseDirectory, "Plugins");
        builder.Configuration["PluginsPath"] = pluginsPath;

        var pluginService = starter.OriginalDryIocContainer.GetRequiredService<IPluginService>();
        pluginService.RegisterPlugins(moduleRegistry, builder.Configuration);
        // Counted before instantiation, so the services the plugins add are exactly those past
        // this index.
        var servicesBeforePlugins = builder.Services.Count;
        var plugins = pluginService.InstantiatePlugins(moduleRegistry, builder.Services);
        // Open generic registrations are left out because GetRequiredService cannot resolve them
        // without type arguments.
        var pluginServiceTypes = builder.Services.Skip(servicesBeforePlugins).Select(d => d.ServiceType).Where(t => !t.ContainsGenericParameters).ToList();
        new KestrelConfigurator(loggingChannelFactory.CreateChannel(GetType())).ConfigureKestrel(args, builder);
        await using var app = builder.Build();
        // Migrations run first. The core services are then resolved up front, so failures in their
        // construction show here.
        app.MigrateDatabase();
        app.Services.GetRequiredService<IConfigurationService>().GetConfiguration();
        app.Services.GetRequiredService<IMessageBus>();
        app.Services.GetRequiredService<IConnectionStatusService>();
        app.Services.GetRequiredService<ICoreReportingService>();
        pluginService.StartPlugins(plugins, app);
        // ConfigureApplication is private and static, so it is reached by reflection; if it were
        // renamed, GetMethod would return null and the test would fail here.
        typeof(Core.IoTClient.Application).GetMethod("ConfigureApplication", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [app]);
        await app.StartAsync();

        // The host's certificate is self-signed, so the client accepts any server certificate.
        using var client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator });
        Assert.Equal("Welcome to IoT-Client", await client.GetStringAsync($"https://127.0.0.1:{args[0]}/"));

        // Each subfolder of Plugins is expected to yield one plugin, and a missing Plugins folder
        // means none.
        var pluginFolders = Directory.Exists(pluginsPath) ? Directory.GetDirectories(pluginsPath).Length : 0;
        Assert.Equal(pluginFolders, plugins.Count);
        using var scope = app.Services.CreateScope();
        // Resolved inside a scope so that scoped plugin registrations can be created too.
        Assert.All(pluginServiceTypes, type => Assert.NotNull(scope.ServiceProvider.GetRequiredService(type)));
        // Activated as gRPC's default activator does; the version lookup runs through the msi.dll stand-in in the output.
        var configurationGrpcService = ActivatorUtilities.GetServiceOrCreateInstance<ConfigurationGrpcService>(scope.ServiceProvider);
        // An empty IotClientVersion is the expected result of the version lookup in this setup.
        Assert.Equal(string.Empty, (await configurationGrpcService.GetConfigurations(new CoreConfiguration.Empty(), null!)).IotClientVersion);
        await app.StopAsync();
    }

    /// <summary>DependencyInjectionStarter as Bootstrapper.Start runs it, with the data store in the temporary folder.</summary>
    private DependencyInjectionStarter StartDependencyInjection(out Garlario.MAP.Contracts.Services.DependencyInjection.IModuleRegistry moduleRegistry)
    {
        var starter = new DependencyInjectionStarter();
        moduleRegistry = starter.SetupDependencyInjection();
        // The data store points at the test folder, and logging is set to Info severity.
        moduleRegistry.RegisterInstance<IDataStoreConfiguration>(new TemporaryDataStoreConfiguration(_temp.FullName));
        moduleRegistry.RegisterInstance(new LoggingConfiguration(Severity.Info));
        return starter;
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Port 0 lets the operating system choose the port; disposing the listener frees it for
        // the host to bind.
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>A self-signed localhost certificate without password, as KestrelConfigurator loads args[1].</summary>
    private string CreateCertificateFile()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Valid from one day back to one day ahead, so clock differences cannot make it not yet
        // valid.
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        var path = Path.Combine(_temp.FullName, "localhost.pfx");
        File.WriteAllBytes(path, certificate.Export(X509ContentType.Pfx));
        return path;
    }

    /// <summary>
    /// Gives the data store the test folder as its base under the client's application name.
    /// </summary>
    private sealed class TemporaryDataStoreConfiguration(string baseDirectory) : IDataStoreConfiguration
    {
        public string ApplicationName => "IoT-Client";
        public string BaseDirectory => baseDirectory;
    }
}
