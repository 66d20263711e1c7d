/*
 * Creates the HttpClientHandler that IHttpClientFactory takes to build clients.
 */
using System.Net.Http;

namespace Garlario.IoTClient.Common.Util.Factories
{
    public interface IHttpClientHandlerFactory
    {
        HttpClientHandler CreateHttpClientHandler();
    }
}
