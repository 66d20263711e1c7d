using Garlario.MAP.Services.DataStore;

namespace Garlario.MAP.Tests;

/// <summary>A data store configuration on a fresh temporary folder, removed on dispose.</summary>
internal sealed class TempDataStore : IDataStoreConfiguration, IDisposable
{
    public string ApplicationName => "Tests";

    public string BaseDirectory { get; } = Directory.CreateTempSubdirectory("map-tests-").FullName;

    public void Dispose() => Directory.Delete(BaseDirectory, true);
}
