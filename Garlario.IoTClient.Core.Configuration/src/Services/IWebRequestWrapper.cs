using System.Net;

namespace Garlario.IoTClient.Core.Configuration.Services
{
    /// <summary>
    /// Wrapper class for web request to enable mocking of static calls.
    /// </summary>
    public interface IWebRequestWrapper
    {
        /// <summary>
        /// Returns the operating system's proxy rather than one set per request.
        /// </summary>
        public IWebProxy GetSystemWebProxy();
    }
}
