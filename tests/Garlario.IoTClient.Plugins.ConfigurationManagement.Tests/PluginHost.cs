/*
 * Builds the host's DryIoc composition inside a throwaway temporary folder and starts the
 * configuration-management plug-in in it. Tests first queue settings with Set and data-store
 * records with Store, then call Start. Start copies the plug-in DLLs, registers the host modules
 * and this object's own interfaces, writes the queued records into the resolved data store,
 * subscribes to ReportingMessage on the bus, and only then runs each plug-in. Because this object
 * is the logging factory and channel, everything the plug-in logs lands in Logged, and everything
 * it publishes lands in Published. Dispose releases the container and deletes the folder.
 */
using System.Reflection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Services.DataStore;
using Garlario.MAP.Services.DependencyInjection.DryIoC;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Stubs.Registry;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Tests;

/// <summary>
/// Loads the plug-in as the host does: its DLLs in a plug-in folder registered through RegisterDirectory next to
/// the host's modules (data store in a temporary folder, message bus, file wrappers), the registry stand-in handed
/// in as IRegistryService, then IPlugin.Register and IPlugin.Start. Records what is published and logged.
/// </summary>
internal sealed class PluginHost : IDisposable, IDataStoreConfiguration, ILoggingChannelFactory, ILoggingChannel, IEndpointRouteBuilder
{
    /// <summary>
    /// Joined with a part name to form both a DLL file name and, in Start, a full type and assembly
    /// name. For example, "Contracts.IQcDataPaths" becomes type
    /// Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.IQcDataPaths in assembly
    /// Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.
    /// </summary>
    private const string Prefix = "Garlario.IoTClient.Plugins.ConfigurationManagement.";
    /// <summary>
    /// Read only once, when Start builds the in-memory IConfiguration, so values set after Start
    /// are not seen by the plug-in.
    /// </summary>
    private readonly Dictionary<string, string?> _settings = new();
    /// <summary>
    /// Keyed by data-store record name, so a second Store with the same name replaces the first,
    /// and Start's TryAdd defaults give way to these.
    /// </summary>
    private readonly Dictionary<string, (string Type, object Content)> _stored = new();
    /// <summary>
    /// Null until Start; the IEndpointRouteBuilder members dereference it with !, so they need
    /// Start to have run.
    /// </summary>
    private DryIoc.Container? _container;

    /// <summary>
    /// Every path used by the host (plug-in folder, data store, hardware, qc, archive) lies below
    /// this folder, so the recursive delete in Dispose removes them all.
    /// </summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("cm-tests-").FullName;

    public InMemoryRegistryService Registry { get; } = new();

    public List<ReportingMessage> Published { get; } = new();

    public List<string> Logged { get; } = new();

    public PluginHost Set(string key, string? value)
    {
        // Example: Set("Key", "1") stores "1" under "IoTClient:Configuration:Key".
        _settings["IoTClient:Configuration:" + key] = value;
        return this;
    }

    /// <summary>Keeps a record in the plug-in's data store before it starts (type named without the prefix).</summary>
    public PluginHost Store(string name, string type, object content)
    {
        _stored[name] = (type, content);
        return this;
    }

    /// <summary>
    /// Directory.CreateDirectory does not fail on an existing folder, so calling Dir again with the
    /// same name returns the same path.
    /// </summary>
    public string Dir(string name) => Directory.CreateDirectory(Path.Combine(Folder, name)).FullName;

    public void Start()
    {
        var pluginFolder = Dir(Path.Combine("Plugins", "ConfigurationManagement"));
        // Copied from the test output folder so that RegisterDirectory loads the plug-in from its
        // own folder; File.Copy without overwrite throws if the file is already there.
        foreach (var part in new[] { "Adapter", "Contracts", "Core", "FluentEvo" })
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, Prefix + part + ".dll"), Path.Combine(pluginFolder, Prefix + part + ".dll"));
        }

        // Kept in a field because Dispose and IEndpointRouteBuilder.ServiceProvider use this
        // container.
        _container = new DryIoc.Container();
        var registry = new DryIocRegistry(_container);
        foreach (var hostModule in new[] { "Garlario.MAP.Services.DataStore", "Garlario.IoTClient.Common.Util", "Garlario.IoTClient.Core.MessageBus" })
        {
            registry.RegisterAssembly(Assembly.Load(hostModule));
        }

        // Registering this object means the data store resolves its base directory from Folder,
        // and every logging channel records into Logged.
        registry.RegisterInstance<IDataStoreConfiguration>(this);
        registry.RegisterInstance<ILoggingChannelFactory>(this);
        registry.RegisterInstance<IRegistryService>(Registry);
        // Built from _settings as they stand at this point.
        registry.RegisterInstance<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(_settings).Build());
        registry.RegisterDirectory(pluginFolder);
        var container = registry.CreateContainer();

        // Tests that set up no hardware or QC files still keep the plug-in out of the machine's data folders.
        _stored.TryAdd("SystemInfo", ("FluentEvo.SystemInfo", new { HardwareInfoFilePath = Path.Combine(Dir("hardware"), "InstrumentInfo.xml") }));
        _stored.TryAdd("IQcDataPaths", ("Contracts.IQcDataPaths", new { SourcePaths = new[] { Dir("qc") }, ArchivePath = Path.Combine(Folder, "archive") }));
        // Records are written before any plug-in starts, so each plug-in can read them during its
        // Start.
        var dataStore = container.Resolve<IDataStore>();
        foreach (var (name, (type, content)) in _stored)
        {
            // Example: "FluentEvo.SystemInfo" resolves to the type
            // Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.SystemInfo in assembly
            // Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo. Because throwOnError
            // is true, a misnamed type fails the test here.
            var contentType = Type.GetType($"{Prefix}{type}, {Prefix}{type.Split('.')[0]}", true)!;
            // Disposing the writer at the end of each iteration flushes the JSON and closes that
            // record's stream.
            using var writer = new StreamWriter(dataStore.OpenToWrite(name, contentType));
            writer.Write(JsonConvert.SerializeObject(content));
        }

        // Subscribed before any plug-in starts, so messages published during Start are captured
        // too; the cast expects every payload on this topic to be a ReportingMessage.
        container.Resolve<IMessageBus>().Subscribe(nameof(ReportingMessage), message => Published.Add((ReportingMessage)message));
        foreach (var plugin in container.ResolveAll<IPlugin>())
        {
            // Each plug-in gets a fresh, empty ServiceCollection and then starts with this object
            // as its endpoint route builder.
            plugin.Register(new ServiceCollection());
            plugin.Start(this);
        }
    }

    public void Dispose()
    {
        _container?.Dispose();
        Directory.Delete(Folder, true);
    }

    string IDataStoreConfiguration.ApplicationName => "IoT-Client";

    string IDataStoreConfiguration.BaseDirectory => Path.Combine(Folder, "DataStore");

    /// <summary>
    /// The channel ignores the requested type, so all components share one Logged list.
    /// </summary>
    ILoggingChannel ILoggingChannelFactory.CreateChannel(Type type) => this;

    /// <summary>
    /// Only the message is kept; severity and any data builder are dropped, here and in the
    /// overloads below.
    /// </summary>
    void ILoggingChannel.Log(Func<string> messageProvider, Severity severity) => Logged.Add(messageProvider());

    void ILoggingChannel.Log(Func<string> messageProvider, Action<IDataBuilder> dataProvider, Severity severity) => Logged.Add(messageProvider());

    void ILoggingChannel.Log(Func<string> messageProvider, ActivityId activityId, Severity severity) => Logged.Add(messageProvider());

    void ILoggingChannel.Log(Func<string> messageProvider, ActivityId activityId, Action<IDataBuilder> dataProvider, Severity severity) => Logged.Add(messageProvider());

    /// <summary>
    /// The exception's message is appended after a space, so tests can match on either part.
    /// </summary>
    void ILoggingChannel.LogException(Func<string> messageProvider, Exception exception) => Logged.Add(messageProvider() + " " + exception.Message);

    IServiceProvider IEndpointRouteBuilder.ServiceProvider => _container!;

    ICollection<EndpointDataSource> IEndpointRouteBuilder.DataSources { get; } = new List<EndpointDataSource>();

    /// <summary>
    /// The application builder draws its services from the same DryIoc container the plug-in was
    /// registered in.
    /// </summary>
    IApplicationBuilder IEndpointRouteBuilder.CreateApplicationBuilder() => new ApplicationBuilder(_container!);
}
