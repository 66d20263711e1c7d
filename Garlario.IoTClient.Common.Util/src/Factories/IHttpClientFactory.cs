/*
 * Builds an HTTP client wrapper around a handler the caller supplies.
 */
using System.Net.Http;
using Garlario.IoTClient.Common.Util.Wrappers;

namespace Garlario.IoTClient.Common.Util.Factories
{
    public interface IHttpClientFactory
    {
        IHttpClientWrapper CreateHttpClient(HttpClientHandler httpClientHandler);
    }
}
