/*
 * Builds and runs the client's web host. MainAsync places the host's service provider on the
 * DryIoc container handed in through SetDiContainer and stacks the configuration sources. RunAsync
 * then loads plugins through IPluginService and configures Kestrel before building the host. After
 * the build it runs the integrity check, migrates the database, resolves core services, subscribes
 * to the shutdown topic, starts plugins, adds middleware and endpoints, and runs until stopped.
 * SetDiContainer has to be called before MainAsync, because both the service provider factory and
 * plugin loading read _diContainer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using System.IO;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Core.Configuration;
using Garlario.IoTClient.Core.Configuration.CustomConfigurations;
using Garlario.IoTClient.Core.IoTClient.Extensions;
using Garlario.IoTClient.Core.IoTClient.IntegrityCheck;
using Garlario.IoTClient.Core.IoTClient.Services;
using Garlario.IoTClient.Core.Reporting;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.Logging;
using MessageBusTopics = Garlario.IoTClient.Common.Contracts.MessageTopicName;

namespace Garlario.IoTClient.Core.IoTClient;

/// <summary>
///     The application where the main asynchronous method will be executed from.
/// </summary>
internal class Application : IApplication
{
    private readonly ILoggingChannelFactory _loggingChannelFactory;
    private readonly ILoggingChannel _logger;
    /// <summary>
    /// Not readonly because it is assigned after construction through SetDiContainer; it stays null
    /// until that call.
    /// </summary>
    private IContainer _diContainer;

    public Application(ILoggingChannelFactory loggingChannelFactory)
    {
        _loggingChannelFactory = loggingChannelFactory;
        // The channel is keyed by GetType(), so a subclass would log under its own type.
        _logger = loggingChannelFactory.CreateChannel(GetType());
    }

    /// <summary>
    ///     Setting the given DI container form the composition root.
    /// </summary>
    /// <param name="value">DI container given from the outside.</param>
    public void SetDiContainer(IContainer value)
    {
        PreCondition.AssertNotNull(value, nameof(value));
        _diContainer = value;
    }

    /// <summary>
    ///     Asynchronous main method of the application.
    /// </summary>
    public async Task MainAsync(string[] args, IModuleRegistry moduleRegistry)
    {
        LogStartInfo();
        var builder = WebApplication.CreateBuilder(args);
        // The host's service provider is built on this same container, which RunAsync later
        // queries for IPluginService.
        builder.Host.UseServiceProviderFactory(new DryIocServiceProviderFactory(_diContainer));

        builder.ConfigureServices();
        builder.AddServices();
        builder.AddDatabase(_loggingChannelFactory);
        builder.AddAuthentications();

        // This root reads the refreshable source plus environment variables. It is registered as
        // an IConfigurationRoot singleton and is also layered into builder.Configuration below.
        var initialConfiguration = new ConfigurationBuilder().Add(new RefreshableConfigurationSource()).AddEnvironmentVariables().Build();
        // The environment name is compared case-insensitively. For example, "Production" yields
        // "Plugins.json" and "Development" yields "Plugins.Development.json".
        var suffix = builder.Environment.EnvironmentName.Equals(Environments.Production, StringComparison.InvariantCultureIgnoreCase) ? string.Empty : $".{builder.Environment.EnvironmentName}";
        builder.Services.AddSingleton(initialConfiguration);
        const string pluginConfigurationFileName = "Plugins";
        var configurationFilePath = $"{pluginConfigurationFileName}{suffix}.json";

        _logger.Log(() => "Debug logging is active", Severity.Debug);
        _logger.Log(() => $"Adding configuration '{configurationFilePath}'", Severity.Information);

        // Each file is optional and reloads on change, so a missing file is not an error. Later
        // sources override earlier ones: initialConfiguration overrides the plugin file,
        // AlternateSettings.json (in the common application data folder) overrides both, and the
        // JSON stream added last wins for its two keys.
        builder.Configuration.AddJsonFile(configurationFilePath, true, true);
        builder.Configuration.AddConfiguration(initialConfiguration);
        builder.Configuration.AddJsonFile(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Garlario", "IoT-Client", "AlternateSettings.json"), true, true);
        // Read after the sources above are added, so any of them can set it. If it is blank or
        // missing, the default host name is used; otherwise the value is inserted after a hyphen
        // into the host name.
        var cloudEnvironment = builder.Configuration.GetValue<string>("CloudEnvironment");
        var cloudServicesHostname = string.IsNullOrWhiteSpace(cloudEnvironment) ? "digital.cloud.example" : $"digital-{cloudEnvironment}.cloud.example";
        // In this verbatim interpolated string, doubled braces become literal braces and doubled
        // quotes become quotes, giving a small JSON object.
        var t2CloudSettings = @$"{{
              ""CloudServicesHostname"": ""{cloudServicesHostname}"",
              ""RegistrationPath"": ""organizationmanagement/api/instruments/register"",
            }}";
        var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(t2CloudSettings));
        // Added last, so CloudServicesHostname and RegistrationPath from this stream override any
        // earlier source.
        builder.Configuration.AddJsonStream(memoryStream);

        await RunAsync(args, moduleRegistry, builder);
    }

    /// <summary>
    /// Logs process path, working folder, runtime and OS versions, machine name and bitness as
    /// structured data at Information level.
    /// </summary>
    private void LogStartInfo()
    {
        _logger.Log(() => "IoT client is starting", dataBuilder =>
        {
            dataBuilder.Add("ProcessPath", Environment.ProcessPath);
            dataBuilder.Add("WorkingFolder", Environment.CurrentDirectory);
            dataBuilder.Add("Version", Environment.Version);
            dataBuilder.Add("OSVersion", Environment.OSVersion);
            dataBuilder.Add("MachineName", Environment.MachineName);
            dataBuilder.Add("Is64BitOperatingSystem", Environment.Is64BitOperatingSystem);
            dataBuilder.Add("Is64BitProcess", Environment.Is64BitProcess);
        }, Severity.Information);
    }

    private async Task RunAsync(string[] args, IModuleRegistry moduleRegistry, WebApplicationBuilder builder)
    {
        try
        {
            // Without a container, pluginService stays null and the list stays empty, so the
            // StartPlugins call below is skipped through ?. and the host still runs without
            // plugins.
            IPluginService pluginService = null;
            var pluginsToStart = new List<IPlugin>();
            if (_diContainer == null)
            {
                _logger.Log(() => $"DiContainer of {nameof(Application)} is is not set. Resolving plugins not possible.", Severity.Error);
            }
            else
            {
                pluginService = _diContainer.GetRequiredService<IPluginService>();
                // Directories are registered before instantiation because InstantiatePlugins
                // resolves plugins from a container created from this registry.
                pluginService.RegisterPlugins(moduleRegistry, builder.Configuration);
                // This runs before builder.Build so plugins can still add registrations to
                // builder.Services.
                pluginsToStart = pluginService.InstantiatePlugins(moduleRegistry, builder.Services);
            }

            var kestrelConfigurator = new KestrelConfigurator(_logger);
            kestrelConfigurator.ConfigureKestrel(args, builder);
            // Registered before Build so it can be resolved right after the host is created.
            builder.Services.AddTransient<IntegrityCheckService>();
            var app = builder.Build();
            // If the check fails, the host is told to stop and the method returns before
            // migration, plugin start and RunAsync.
            if (!app.Services.GetRequiredService<IntegrityCheckService>().Check())
            {
                if (app.Services.GetService(typeof(IHostApplicationLifetime)) is IHostApplicationLifetime hostApplicationLifetime)
                {
                    hostApplicationLifetime.StopApplication();
                }
                return;
            }
            app.MigrateDatabase();

            var configurationService = app.Services.GetRequiredService<IConfigurationService>();
            configurationService.GetConfiguration();
            var messageBus = app.Services.GetRequiredService<IMessageBus>();
            // Resolved so the service is created before the host runs; the instance is not kept.
            app.Services.GetRequiredService<IConnectionStatusService>();

            var coreReportingService = app.Services.GetRequiredService<ICoreReportingService>();
            // The handler captures app, so a message on this topic stops the same host that is
            // awaited below.
            messageBus.Subscribe(nameof(MessageBusTopics.ShutdownIoTClient), _ =>
            {
                _logger.Log(() => "Shutdown of IoTClient is requested.", Severity.Error);
                app.StopAsync();
            });
            // Plugins start after Build, with the built app acting as their endpoint route
            // builder.
            pluginService?.StartPlugins(pluginsToStart, app);
            app = ConfigureApplication(app);

            await app.RunAsync();
        }
        catch (Exception ex)
        {
            // The exception is logged and then rethrown, so the caller of MainAsync still sees the
            // failure.
            _logger.LogException(() => "An unexpected error occurred. IoT Client will stop.", ex);
            throw;
        }
    }

    /// <summary>
    /// Adds middleware and endpoints to the built app and returns the same instance.
    /// UseAuthentication comes before UseAuthorization so the user is established before policies
    /// are evaluated.
    /// </summary>
    private static WebApplication ConfigureApplication(WebApplication app)
    {
        app.UseCors("AllowOrigin");
        app.UseGrpcWeb();
        app.AddGrpcServices();

        app.UseAuthentication();
        app.UseAuthorization();

        app.Map("/", () => "Welcome to IoT-Client");

        // Both reporting services are resolved here so they are created at startup; the instances
        // are not kept.
        var reporting = app.Services.GetRequiredService<IReporting>();
        var coreReportingService = app.Services.GetRequiredService<ICoreReportingService>();

        return app;
    }
}
