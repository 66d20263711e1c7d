/*
 * An HTTP client behind an interface with timeout, base address and GET requests; the token
 * overload lets callers cancel a pending GET.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IHttpClientWrapper : IDisposable
    {
        TimeSpan Timeout { get; set; }

        Uri BaseAddress { get; set; }

        Task<HttpResponseMessage> GetAsync(Uri requestUri);

        Task<HttpResponseMessage> GetAsync(Uri requestUri, CancellationToken token);
    }
}
