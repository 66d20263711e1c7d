/*
 * Abstraction that returns the system proxy settings; ConfigurationGrpcService treats a null
 * result as no proxy.
 */
namespace Garlario.IoTClient.Core.Configuration.Services
{
    public interface ISystemWebProxyProvider
    {
        ProxySettings GetSystemWebProxy();
    }
}
