/*
 * Builds a plain WebProxy from host and port; ClientConfigurationProvider adds credentials
 * afterwards when both are configured.
 */
using System.Net;

namespace Garlario.IoTClient.Common.Util.Factories
{
    /// <inheritdoc/>
    public class WebProxyFactory: IWebProxyFactory
    {
        /// <inheritdoc/>
        public IWebProxy CreateWebProxy(string host, int port)
        {
            return new WebProxy(host, port);
        }
    }
}
