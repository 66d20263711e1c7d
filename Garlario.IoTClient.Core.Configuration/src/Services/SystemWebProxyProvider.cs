/*
 * Derives an explicit proxy host and port from the system proxy settings by asking which proxy
 * would serve the configured connection test URI. Returns null when no test URI is configured or
 * the system proxy gives no proxy URI for it.
 */
using Microsoft.Extensions.Configuration;
using Garlario.IoTClient.Common.Util;

namespace Garlario.IoTClient.Core.Configuration.Services;

public class SystemWebProxyProvider : ISystemWebProxyProvider
{
    private readonly IConfiguration _configuration;
    private readonly IWebRequestWrapper _webRequestWrapper;

    public SystemWebProxyProvider(IConfiguration configuration, IWebRequestWrapper webRequestWrapper)
    {
        ArgumentNullException.ThrowIfNull(configuration);
        ArgumentNullException.ThrowIfNull(webRequestWrapper);

        _configuration = configuration;
        _webRequestWrapper = webRequestWrapper;
    }

    public ProxySettings GetSystemWebProxy()
    {
        var proxy = _webRequestWrapper.GetSystemWebProxy();
        // The test URI is read on every call; a non-blank value that is not an absolute URI makes
        // the Uri constructor throw.
        var testUri = _configuration["Configurations:ConnectionTestUri"];
        if (string.IsNullOrWhiteSpace(testUri))
        {
            return null;
        }

        var uri = new Uri(testUri);
        var proxyUri = proxy.GetProxy(uri);
        if (proxyUri == null)
        {
            return null;
        }

        // The port comes from the proxy URI, so a URI without an explicit port yields its scheme's
        // default, such as 80 for http.
        return new ProxySettings
        {
            ProxyHost = proxyUri.Host,
            ProxyPort = proxyUri.Port
        };
    }
}
