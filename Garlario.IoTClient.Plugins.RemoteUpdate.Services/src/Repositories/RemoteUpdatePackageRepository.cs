using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Newtonsoft.Json;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Repositories;

/// <summary>
/// Keeps the current package as JSON in the download folder, so an installation in progress is known after a restart.
/// </summary>
public class RemoteUpdatePackageRepository : IRemoteUpdatePackageRepository
{
    private readonly string _file;
    private RemoteUpdatePackage _package;

    public RemoteUpdatePackageRepository(IDownloadPath downloadPath)
    {
        _file = Path.Combine(downloadPath.Path, "RemoteUpdatePackage.json");
        _package = File.Exists(_file)
            ? JsonConvert.DeserializeObject<RemoteUpdatePackage>(File.ReadAllText(_file))!
            : new RemoteUpdatePackage(string.Empty, RemoteUpdateStatus.Unknown);
    }

    public RemoteUpdatePackage Package() => _package;

    public void UpdatePackage(RemoteUpdatePackage package)
    {
        lock (_file)
        {
            _package = package;
            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
            File.WriteAllText(_file, JsonConvert.SerializeObject(package));
        }
    }
}
