/*
 * Exposes one HttpClient behind IHttpClientWrapper and forwards the timeout, the base address, GET
 * requests and disposal to it. The client is built over the handler passed in and, by HttpClient's
 * default, takes ownership of it, so Dispose here also disposes that handler and the handler
 * cannot be reused afterwards.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    /// <summary>
    /// Wrapper for <see cref="HttpClient"/>.
    /// </summary>
    public sealed class HttpClientWrapper : IHttpClientWrapper
    {
        private readonly HttpClient _wrappedHttpClientObj;

        /// <param name="httpClientHandler">HttpClientHandler object</param>
        public HttpClientWrapper(HttpClientHandler httpClientHandler)
        {
            _wrappedHttpClientObj = new HttpClient(httpClientHandler);
        }

        /// <inheritdoc/>
        public TimeSpan Timeout
        {
            get => _wrappedHttpClientObj.Timeout;
            // HttpClient throws InvalidOperationException if Timeout is changed after it has
            // started sending its first request.
            set => _wrappedHttpClientObj.Timeout = value;
        }

        /// <inheritdoc/>
        public Uri BaseAddress
        {
            get => _wrappedHttpClientObj.BaseAddress;
            set => _wrappedHttpClientObj.BaseAddress = value;
        }

        /// <inheritdoc/>
        public Task<HttpResponseMessage> GetAsync(Uri requestUri) => _wrappedHttpClientObj.GetAsync(requestUri);
        public Task<HttpResponseMessage> GetAsync(Uri requestUri, CancellationToken token) => _wrappedHttpClientObj.GetAsync(requestUri, token);

        public void Dispose()
        {
            _wrappedHttpClientObj.Dispose();
        }
    }
}
