/*
 * Creates an IWebProxy for the given proxy host name and port.
 */
using System.Net;

namespace Garlario.IoTClient.Common.Util.Factories
{
    public interface IWebProxyFactory
    {
        IWebProxy CreateWebProxy(string host, int port);
    }
}
