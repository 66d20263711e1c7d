/*
 * Builds a fresh HttpClientWrapper around the caller's handler on each call, so disposing that
 * wrapper also disposes the handler.
 */
using Garlario.IoTClient.Common.Util.Wrappers;
using System.Net.Http;

namespace Garlario.IoTClient.Common.Util.Factories
{
    /// <inheritdoc/>
    public class HttpClientFactory: IHttpClientFactory
    {
        /// <inheritdoc/>
        public IHttpClientWrapper CreateHttpClient(HttpClientHandler httpClientHandler)
        {
            return new HttpClientWrapper(httpClientHandler);
        }
    }
}
