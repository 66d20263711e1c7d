/*
 * Returns a new HttpClientHandler with default settings on each call, so no handler is shared
 * between clients.
 */
using System.Net.Http;

namespace Garlario.IoTClient.Common.Util.Factories
{
    /// <inheritdoc/>
    public class HttpClientHandlerFactory: IHttpClientHandlerFactory
    {
        /// <inheritdoc/>
        public HttpClientHandler CreateHttpClientHandler()
        {
            return new HttpClientHandler();
        }
    }
}
