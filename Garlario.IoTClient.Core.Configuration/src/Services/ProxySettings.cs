/*
 * Host and port of a proxy, as derived by SystemWebProxyProvider.
 */
namespace Garlario.IoTClient.Core.Configuration.Services;

public class ProxySettings
{
    public string ProxyHost { get; set; }
    public int ProxyPort { get; set; }
}
