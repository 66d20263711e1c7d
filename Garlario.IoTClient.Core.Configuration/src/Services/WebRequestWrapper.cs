using System.Net;

namespace Garlario.IoTClient.Core.Configuration.Services
{
    /// <summary>
    /// Wrapper class around Webrequest for the sole purpose of mockability
    /// </summary>
    public class WebRequestWrapper : IWebRequestWrapper
    {
        /// <inheritdoc />
        public IWebProxy GetSystemWebProxy() => WebRequest.GetSystemWebProxy();
    }
}
