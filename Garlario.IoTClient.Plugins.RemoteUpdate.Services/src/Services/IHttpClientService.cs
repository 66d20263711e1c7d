/*
 * Fetches the content behind a URI asynchronously as a stream.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IHttpClientService
    {
        Task<Stream> DownloadStreamAsync(Uri uri);
    }
}
