/*
 * Checks the Try-getters of ClientConfigurationProvider against configuration built from an
 * in-memory dictionary. Provider builds one from key/value pairs plus an optional HTTP status
 * whitelist, passed in through AppSettingsConfigurations options, and uses a real WebProxyFactory.
 * Each test asks for the proxy, connection string, test URI, timeout, whitelist and certificate
 * path, then checks both the found flag and the value.
 */
using System.Net;
using Garlario.IoTClient.Common.Util;
using Garlario.IoTClient.Common.Util.Factories;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Garlario.IoTClient.Core.Tests;

public class ClientConfigurationProviderTests
{
    /// <summary>
    /// When no whitelist is given, null is passed through unchanged with the null-forgiving
    /// operator, and the tests expect the whitelist getter to report it as not found.
    /// </summary>
    private static IConnectionSettingsProvider Provider(Dictionary<string, string?> values, int[]? whitelist = null) =>
        new ClientConfigurationProvider(NullLogging.Factory, new ConfigurationBuilder().AddInMemoryCollection(values).Build(),
            new WebProxyFactory(), Options.Create(new AppSettingsConfigurations { HttpStatusCodesWhitelist = whitelist! }));

    [Fact]
    public void SettingsAreReadFromTheConfiguration()
    {
        var provider = Provider(new()
        {
            ["IoTClient:Configuration:ProxyHost"] = "proxy.local",
            ["IoTClient:Configuration:ProxyPort"] = "8080",
            ["IoTClient:Configuration:ProxyUsername"] = "user",
            ["IoTClient:Configuration:ProxyPassword"] = "secret",
            ["IoTClient:Configuration:ConnectionString"] = "HostName=hub",
            ["Configurations:ConnectionTestUri"] = "https://cloud.local/ping",
            ["Configurations:CloudOperationTimeoutInMs"] = "5000",
        }, new[] { 200, 407, 999 });

        Assert.True(provider.TryGetConfiguredProxy(out var proxy));
        // Host and port form an http proxy URI with a trailing slash, whatever target address is
        // asked about.
        Assert.Equal(new Uri("http://proxy.local:8080/"), proxy.GetProxy(new Uri("https://cloud.local")));
        // The configured password is expected in the credentials returned for the proxy host with
        // Basic authentication.
        Assert.Equal("secret", proxy.Credentials!.GetCredential(new Uri("http://proxy.local"), "Basic")!.Password);
        Assert.True(provider.TryGetConnectionString(out var connectionString));
        Assert.Equal("HostName=hub", connectionString);
        Assert.True(provider.TryGetConnectionTestUri(out var testUri));
        Assert.Equal("https://cloud.local/ping", testUri.ToString());
        Assert.True(provider.TryGetCloudOperationTimeoutInMs(out var timeout));
        // The timeout comes back unsigned, hence the u suffix on 5000.
        Assert.Equal(5000u, timeout);
        Assert.True(provider.TryGetWhitelistedHttpStatusCodes(out var codes));
        Assert.Equal(new[] { HttpStatusCode.OK, HttpStatusCode.ProxyAuthenticationRequired }, codes.Order());
    }

    [Fact]
    public void MissingOrInvalidValuesAreReportedAsNotFound()
    {
        var provider = Provider(new()
        {
            ["IoTClient:Configuration:ProxyHost"] = "proxy.local",
            ["IoTClient:Configuration:ProxyPort"] = "+8080",
            ["Configurations:ConnectionTestUri"] = "ftp://cloud.local",
            ["Configurations:CloudOperationTimeoutInMs"] = "-1",
        });

        Assert.False(provider.TryGetConfiguredProxy(out var proxy));
        Assert.Null(proxy);
        Assert.False(provider.TryGetConnectionString(out var connectionString));
        // On failure the connection string out value is an empty string, not null.
        Assert.Equal(string.Empty, connectionString);
        Assert.False(provider.TryGetConnectionTestUri(out _));
        Assert.False(provider.TryGetCloudOperationTimeoutInMs(out _));
        Assert.False(provider.TryGetWhitelistedHttpStatusCodes(out _));
        Assert.False(provider.TryGetValidCustomerCertificatePath(out _));
    }

    [Fact]
    public void AProxyWithOnlyAUserNameIsNotUsed()
    {
        var provider = Provider(new()
        {
            ["IoTClient:Configuration:ProxyHost"] = "proxy.local",
            ["IoTClient:Configuration:ProxyPort"] = "8080",
            ["IoTClient:Configuration:ProxyUsername"] = "user",
        });

        // A user name without a password makes the whole proxy unusable, not a proxy without
        // credentials.
        Assert.False(provider.TryGetConfiguredProxy(out var proxy));
        Assert.Null(proxy);
    }
}
