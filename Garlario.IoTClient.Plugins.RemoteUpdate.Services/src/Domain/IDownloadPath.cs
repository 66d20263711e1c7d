/*
 * Exposes one read-only path string to whatever implements it.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public interface IDownloadPath
    {
        public string Path { get; }
    }
}
