/*
 * Runs the remote-update plug-in end to end. A package server serves one file from the temporary
 * "server" folder, an installer executable takes its exit code and log path from environment
 * variables, and an in-memory registry marks a product as installed through its Uninstall key.
 * Each test builds a PluginContainer with Start, announces a package on the bus with Announce, and
 * then checks the package status, the downloaded file, the installer log or the gRPC output.
 * Announce waits only until the status leaves Available and Downloading. The environment variables
 * are process-wide and reset in InitializeAsync.
 */
using Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate;
using Garlario.IoTClient.Plugins.RemoteUpdate;
using Garlario.IoTClient.Plugins.RemoteUpdate.GrpcServices;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services;
using Grpc.Core;
using Newtonsoft.Json.Linq;
using Stubs.PackageServer;
using Stubs.Registry;
using RemoteUpdatePackage = Garlario.IoTClient.Common.Grpc.Contracts.RemoteUpdate.RemoteUpdatePackage;
using RemoteUpdateGrpcService = Garlario.IoTClient.Plugins.RemoteUpdate.GrpcServices.RemoteUpdateGrpcService;

namespace Garlario.IoTClient.Plugins.Tests;

/// <summary>
/// The plug-in's services as RemoteUpdatePlugin.Start creates them, with the package server stand-in on 127.0.0.1 and the
/// msiexec stand-in as installer (its exit code and log through the environment, so these tests run one after another).
/// </summary>
public class RemoteUpdateTests : IAsyncLifetime
{
    /// <summary>
    /// Sent with the announcement and used as the Uninstall subkey name, which makes the product
    /// count as installed.
    /// </summary>
    private const string ProductCode = "{6F1E2D3C-0000-4000-8000-000000000001}";
    /// <summary>
    /// xUnit creates a new instance per test, so each test gets its own folder, download path and
    /// installer log.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("remote-update-tests-").FullName;
    private readonly InMemoryRegistryService _registry = new();
    private PackageServer? _server;

    private string DownloadPath => Path.Combine(_folder, "download");

    /// <summary>
    /// The installer writes its arguments to this file, so a missing file means the installer never
    /// ran.
    /// </summary>
    private string InstallerLog => Path.Combine(_folder, "msiexec.log");

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "server"));
        // The only file the server holds; announcing "missing.msi" therefore makes the download
        // fail.
        await File.WriteAllTextAsync(Path.Combine(_folder, "server", "Update-2.0.msi"), "package bytes");
        _server = await PackageServer.StartAsync(Path.Combine(_folder, "server"));
        Environment.SetEnvironmentVariable("MSIEXEC_STANDIN_LOG", InstallerLog);
        // Reset to 0 before every test, because Installer_failure_fails_the_package changes it for
        // the whole process.
        Environment.SetEnvironmentVariable("MSIEXEC_STANDIN_EXIT_CODE", "0");
    }

    public async Task DisposeAsync()
    {
        await _server!.DisposeAsync();
        Directory.Delete(_folder, true);
    }

    private PluginContainer Start()
    {
        var plugins = PluginContainer.Start(new Dictionary<string, string?>
        {
            ["RemoteUpdate:PackageServerUri"] = _server!.Uri.ToString(),
            ["RemoteUpdate:DownloadPath"] = DownloadPath,
            ["RemoteUpdate:MsiexecPath"] = Path.Combine(AppContext.BaseDirectory, "msiexec")
        }, _registry, typeof(RemoteUpdatePlugin), typeof(RemoteUpdateService));
        // Resolving the service creates it before anything is announced. The restart test depends
        // on this, since it announces nothing and still waits for the stored installation to be
        // completed.
        plugins.Container.Resolve<IRemoteUpdateService>();
        return plugins;
    }

    /// <summary>The cloud's RemoteUpdate message; returns once the download and its verification are over.</summary>
    private static async Task<IMonitorRemoteUpdateService> Announce(PluginContainer plugins, string uri)
    {
        var monitor = plugins.Container.Resolve<IMonitorRemoteUpdateService>();
        // The Uri is a file name relative to the package server, and the same ProductCode is
        // checked against the registry.
        plugins.Bus.Publish("RemoteUpdate", JObject.FromObject(new { Id = "p1", Name = "Update", Version = "2.0", Uri = uri, ProductCode }));
        // The wait ends on any later status, whether success or failure, so each caller asserts
        // which status was reached.
        await Until(() => monitor.CurrentPackage.Status is not (RemoteUpdateStatus.Available or RemoteUpdateStatus.Downloading));
        return monitor;
    }

    private static async Task Until(Func<bool> condition)
    {
        // At most 600 polls of 50 ms, about 30 s; the Assert then reports a timeout as a test
        // failure.
        for (var i = 0; i < 600 && !condition(); i++)
        {
            await Task.Delay(50);
        }

        Assert.True(condition());
    }

    [Fact]
    public async Task Announced_package_is_downloaded_verified_and_streamed_when_ready()
    {
        using var plugins = Start();
        Assert.Contains(plugins.Container.ResolveAll<Common.Contracts.IPlugin>(), plugin => plugin is RemoteUpdatePlugin);
        var monitor = await Announce(plugins, "Update-2.0.msi");
        Assert.Equal("package bytes", await File.ReadAllTextAsync(Path.Combine(DownloadPath, "Update-2.0.msi")));

        // The token caps the call at 30 s, and Writer cancels it after the first write, which ends
        // the otherwise open event stream.
        using var stream = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var writer = new Writer(stream);
        await plugins.Service<RemoteUpdateGrpcService>().OnReadyToUpdatePackageEvent(new Empty(), writer, new CallContext(stream.Token));

        Assert.Equal(("p1", "Update", "2.0"), (writer.Written[0].Id, writer.Written[0].Name, writer.Written[0].Version));
        // Streaming the ready package moves it from its post-download status to StandBy.
        Assert.Equal(RemoteUpdateStatus.StandBy, monitor.CurrentPackage.Status);
    }

    [Fact]
    public async Task Package_of_an_installed_product_is_not_offered()
    {
        // Created before Start, so verification already finds the product installed and completes
        // the package without offering it.
        _registry.LocalMachineHive.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode);
        using var plugins = Start();
        var monitor = await Announce(plugins, "Update-2.0.msi");
        Assert.Equal(RemoteUpdateStatus.Completed, monitor.CurrentPackage.Status);
        Assert.False(monitor.IsPackageReadyToUpdate);
    }

    [Fact]
    public async Task InstallPackage_answers_InProgress_and_runs_the_installer()
    {
        using var plugins = Start();
        var monitor = await Announce(plugins, "Update-2.0.msi");

        // The answer comes back before installation ends, which is why completion is awaited by
        // polling below.
        var response = await plugins.Service<RemoteUpdateGrpcService>().InstallPackage(new RemoteUpdatePackage { Id = "p1" }, new CallContext());

        Assert.Equal(UpdateStatus.InProgress, response.Status);
        await Until(() => monitor.CurrentPackage.Status == RemoteUpdateStatus.Completed);
        // Example: the log holds "/i <download folder>/Update-2.0.msi /qn", which is an install of
        // the downloaded file with no UI.
        Assert.Equal($"/i {Path.Combine(DownloadPath, "Update-2.0.msi")} /qn", File.ReadAllText(InstallerLog).Trim());
    }

    /// <summary>
    /// Failure only: a process exit status is 8 bits here, so the reboot codes 3010 and 1641 cannot come from a process.
    /// </summary>
    [Fact]
    public async Task Installer_failure_fails_the_package()
    {
        using var plugins = Start();
        var monitor = await Announce(plugins, "Update-2.0.msi");
        // Set after the announcement, so only the installation sees exit code 1603.
        Environment.SetEnvironmentVariable("MSIEXEC_STANDIN_EXIT_CODE", "1603");

        Assert.False(await plugins.Container.Resolve<IRemoteUpdateService>().InstallPackageAsync(monitor.CurrentPackage));
        Assert.Equal(RemoteUpdateStatus.Failed, monitor.CurrentPackage.Status);
    }

    [Fact]
    public async Task Installation_in_progress_is_completed_at_the_next_start_once_the_product_is_registered()
    {
        using (var plugins = Start())
        {
            var monitor = await Announce(plugins, "Update-2.0.msi");
            // The InProgress status is saved through UpdatePackage before the first container is
            // disposed, and the restarted container has to find it.
            monitor.CurrentPackage.Status = RemoteUpdateStatus.InProgress;
            monitor.UpdatePackage(monitor.CurrentPackage);
        }

        // The product is registered between the two starts, as if the installation had finished
        // while the plug-in was down.
        _registry.LocalMachineHive.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + ProductCode);
        using var restarted = Start();
        await Until(() => restarted.Container.Resolve<IMonitorRemoteUpdateService>().CurrentPackage.Status == RemoteUpdateStatus.Completed);
        // With no installer log, completion came from the registry check alone and not from a
        // second installer run.
        Assert.False(File.Exists(InstallerLog));
    }

    [Fact]
    public async Task Failed_download_leaves_the_package_failed_and_installs_nothing()
    {
        using var plugins = Start();
        var monitor = await Announce(plugins, "missing.msi");

        // The install is requested even though the download failed, to show that a failed package
        // is not installed.
        await plugins.Service<RemoteUpdateGrpcService>().InstallPackage(new RemoteUpdatePackage { Id = "p1" }, new CallContext());

        Assert.Equal(RemoteUpdateStatus.Failed, monitor.CurrentPackage.Status);
        Assert.False(File.Exists(Path.Combine(DownloadPath, "missing.msi")));
        Assert.False(File.Exists(InstallerLog));
    }

    private sealed class Writer(CancellationTokenSource stream) : IServerStreamWriter<RemoteUpdatePackage>
    {
        public List<RemoteUpdatePackage> Written { get; } = new();

        public WriteOptions? WriteOptions { get; set; }

        public Task WriteAsync(RemoteUpdatePackage message)
        {
            Written.Add(message);
            // Cancelling after the first package ends OnReadyToUpdatePackageEvent, so the test
            // sees exactly one write.
            stream.Cancel();
            return Task.CompletedTask;
        }
    }
}
