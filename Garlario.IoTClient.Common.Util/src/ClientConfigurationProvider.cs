/*
 * Reads the IoT client's connection settings and hands each one out through a Try method that
 * returns false, and logs why, when the value is absent or unusable. Proxy, certificate path,
 * connection string, test uri and timeout are read as raw strings straight from IConfiguration by
 * key. The status code whitelist comes from the bound AppSettingsConfigurations options instead.
 * The Try methods are independent and can be called in any order, sharing only the injected
 * services. The certificate lookup is the one path that throws instead of returning false, when an
 * existing file fails validation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Garlario.IoTClient.Common.Util.Factories;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Common.Util
{
    /// <inheritdoc />
    public class ClientConfigurationProvider : IConnectionSettingsProvider
    {
        private readonly IConfiguration _configuration;
        private readonly IWebProxyFactory _webProxyFactory;
        private readonly IOptions<AppSettingsConfigurations> _appSettingsConfigurations;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Keys use ':' as the IConfiguration section separator, so ProxyHost is read from the
        /// ProxyHost entry of the Configuration section under IoTClient.
        /// </summary>
        private const string ProxyHostConfigurationKey = "IoTClient:Configuration:ProxyHost";
        private const string ProxyPortConfigurationKey = "IoTClient:Configuration:ProxyPort";
        private const string ProxyUsernameConfigurationKey = "IoTClient:Configuration:ProxyUsername";
        private const string ProxyPasswordConfigurationKey = "IoTClient:Configuration:ProxyPassword";
        private const string CustomCertificatePathConfigurationKey = "IoTClient:Configuration:CustomCertificatePath";
        private const string ConnectionStringConfigurationKey = "IoTClient:Configuration:ConnectionString";
        /// <summary>
        /// These two keys sit in the Configurations section and are read as plain strings here, not
        /// through the options object.
        /// </summary>
        private const string ConnectionTestUriConfigurationKey = "Configurations:ConnectionTestUri";
        private const string CloudOperationTimeoutConfigurationKey = "Configurations:CloudOperationTimeoutInMs";

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="loggingChannelFactory">The logging channel factory.</param>
        /// <param name="configuration">The configuration through properties.</param>
        /// <param name="webProxyFactory">The factory for webproxy.</param>
        /// <param name="appSettingsConfigurations">The app settings configuration provider.</param>
        public ClientConfigurationProvider(ILoggingChannelFactory loggingChannelFactory, IConfiguration configuration, IWebProxyFactory webProxyFactory, IOptions<AppSettingsConfigurations> appSettingsConfigurations)
        {
            // A null factory throws before any other argument is checked, and the channel is
            // created for this type so the messages below are attributed to it.
            _loggingChannel = (loggingChannelFactory ?? throw new ArgumentNullException(nameof(loggingChannelFactory))).CreateChannel(typeof(ClientConfigurationProvider));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _webProxyFactory = webProxyFactory ?? throw new ArgumentNullException(nameof(webProxyFactory));
            _appSettingsConfigurations = appSettingsConfigurations ?? throw new ArgumentNullException(nameof(appSettingsConfigurations));
        }

        /// <inheritdoc />
        public bool TryGetConfiguredProxy(out IWebProxy configuredWebProxy)
        {
            // Cleared first so every false return leaves the caller with null, including the late
            // return for incomplete credentials.
            configuredWebProxy = null;

            var proxyHost = _configuration[ProxyHostConfigurationKey];
            if (string.IsNullOrWhiteSpace(proxyHost))
            {
                _loggingChannel.Log(() => "No configuration for ProxyHost found.");
                return false;
            }

            var proxyPort = _configuration[ProxyPortConfigurationKey];
            // NumberStyles.None accepts plain digits only, so "8080" parses while " 8080", "+8080"
            // or "8,080" fail and no proxy is built; the value is not checked against the port
            // range here.
            if (string.IsNullOrWhiteSpace(proxyPort) || !int.TryParse(proxyPort, NumberStyles.None, new NumberFormatInfo(), out var port))
            {
                _loggingChannel.Log(() => "No configuration for ProxyPort found.");
                return false;
            }
            _loggingChannel.Log(() => "Configuration for ProxyHost and ProxyPort found.");
            // The proxy is built before the credentials are inspected, so it has to be dropped
            // again below when they turn out incomplete.
            configuredWebProxy = _webProxyFactory.CreateWebProxy(proxyHost, port);

            var proxyUsername = _configuration[ProxyUsernameConfigurationKey];
            var proxyPassword = _configuration[ProxyPasswordConfigurationKey];
            var userNameIsAvailable = !string.IsNullOrWhiteSpace(proxyUsername);
            var passwordIsAvailable = !string.IsNullOrWhiteSpace(proxyPassword);
            // Credentials count only as a pair: both set attaches them, neither set keeps a proxy
            // without credentials, and exactly one set rejects the whole proxy.
            if (userNameIsAvailable && passwordIsAvailable)
            {
                configuredWebProxy.Credentials = new NetworkCredential(proxyUsername, proxyPassword);
                _loggingChannel.Log(() => "Configuration for ProxyUsername and ProxyPassword found.");
                return true;
            }
            if (!userNameIsAvailable && !passwordIsAvailable)
            {
                _loggingChannel.Log(() => "No configuration for ProxyUsername and ProxyPassword found.");
                return true;
            }
            _loggingChannel.Log(() => "Incomplete proxy credentials found.");
            // A username with a blank password ends up here, and the proxy already built is
            // discarded so the caller gets null together with false.
            configuredWebProxy = null;
            return false;
        }

        /// <inheritdoc />
        public bool TryGetValidCustomerCertificatePath(out string configuredCertificateFilePath)
        {
            configuredCertificateFilePath = string.Empty;

            var certificateFilePath = _configuration[CustomCertificatePathConfigurationKey];
            // A blank value and a path to a file that does not exist both count as not configured
            // and return false without throwing.
            if (string.IsNullOrWhiteSpace(certificateFilePath) || !File.Exists(certificateFilePath))
            {
                _loggingChannel.Log(() => "No configuration for SSL certificate path found.");
                return false;
            }
            // An existing file that is not a valid certificate throws from here rather than
            // returning false, so the caller sees an error instead of a missing setting.
            ValidateCertificateOrThrow(certificateFilePath);
            _loggingChannel.Log(() => "Path of valid SSL certificate found.");
            configuredCertificateFilePath = certificateFilePath;
            return true;
        }

        /// <inheritdoc />
        public bool TryGetConnectionString(out string configuredConnectionString)
        {
            configuredConnectionString = string.Empty;

            var connectionString = _configuration[ConnectionStringConfigurationKey];
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                _loggingChannel.Log(() => "No configuration for connection string found.");
                return false;
            }
            _loggingChannel.Log(() => "Connection string found.");
            configuredConnectionString = connectionString;
            return true;
        }

        /// <inheritdoc />
        public bool TryGetConnectionTestUri(out Uri connectionTestUri)
        {
            connectionTestUri = null;
            string connectionTestUrl = _configuration[ConnectionTestUriConfigurationKey];
            if (string.IsNullOrWhiteSpace(connectionTestUrl))
            {
                _loggingChannel.Log(() => "No configuration for connection test uri found.");
                return false;
            }
            
            if (Uri.TryCreate(connectionTestUrl, UriKind.Absolute, out var uri) &&
                (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                _loggingChannel.Log(() => "Syntactically valid connection test uri found.");
                connectionTestUri = uri;
                return true;
            }
            _loggingChannel.Log(() => "Syntax of found test connection uri is invalid.");
            return false;
        }

        /// <inheritdoc />
        public bool TryGetCloudOperationTimeoutInMs(out uint cloudOperationTimeoutInMs)
        {
            cloudOperationTimeoutInMs = 0;
            
            // Digits only again: "30000" gives 30000, "0" is accepted and returned as a zero
            // timeout, and "-1" or "30s" fail the parse and return false.
            string cloudOperationTimeoutInMsString = _configuration[CloudOperationTimeoutConfigurationKey];

            // Converting string to uint to check the incorrect data
            if (string.IsNullOrWhiteSpace(cloudOperationTimeoutInMsString) ||
                !uint.TryParse(cloudOperationTimeoutInMsString, NumberStyles.None, new NumberFormatInfo(), out uint timeoutInMs))
            {
                _loggingChannel.Log(() => "No configuration for CloudOperationTimeoutInMs found.");
                return false;
            }

            _loggingChannel.Log(() => "Configuration for CloudOperationTimeoutInMs found.");
            cloudOperationTimeoutInMs = timeoutInMs;
            return true;
        }

        /// <inheritdoc />
        public bool TryGetWhitelistedHttpStatusCodes(out HashSet<HttpStatusCode> whiteListedHttpStatusCodes)
        {
            whiteListedHttpStatusCodes = new HashSet<HttpStatusCode>();
            var httpStatusCodesWhitelist = _appSettingsConfigurations.Value.HttpStatusCodesWhitelist;

            // A missing array and an empty array differ only in their log text; both return false
            // with an empty set.
            if (httpStatusCodesWhitelist == null)
            {
                _loggingChannel.Log(() => "No configuration for HttpStatusCodesWhitelist found. Please check for property 'HttpStatusCodesWhitelist' " +
                    "in 'Configurations' section of appsettings.json file.");
                return false;
            }

            if (httpStatusCodesWhitelist.Length == 0)
            {
                _loggingChannel.Log(() => "No valid configuration for HttpStatusCodesWhitelist found. Values must be integers only." +
                    "Please check values of 'HttpStatusCodesWhitelist' property in 'Configurations' section of appsettings.json file.");
                return false;
            }

            // Values that are not HttpStatusCode members are skipped silently and duplicates
            // collapse in the set, so [200, 999, 503, 200] yields OK and ServiceUnavailable; if
            // every value is skipped the set is empty but the method still returns true.
            foreach (int statusCode in httpStatusCodesWhitelist)
            {
                if (Enum.IsDefined(typeof(HttpStatusCode), statusCode))
                {
                    whiteListedHttpStatusCodes.Add((HttpStatusCode)statusCode);
                }
            }
            // Joining enum values writes their names, for example "OK, ServiceUnavailable", not
            // their numbers.
            string allCodes = string.Join(", ", whiteListedHttpStatusCodes);
            _loggingChannel.Log(() => "Following whitelisted HttpStatusCodes found: " + allCodes);
            return true;
        }

        /// <exception cref="InvalidOperationException">
        /// Thrown if no valid certificate can be built.
        /// </exception>
        /// <exception cref="CryptographicException">
        /// See <see cref="X509Certificate2(string)"/> for details of thrown exceptions.
        /// </exception>
        private void ValidateCertificateOrThrow(string certificatePath)
        {
            // Both failures end in an exception: a file that loads but fails Verify raises
            // InvalidOperationException, while a file that cannot be read as a certificate raises
            // CryptographicException, which is logged and rethrown with its stack intact.
            try
            {
                var valid = false;
                using (var certificate = new X509Certificate2(certificatePath))
                {
                    // The result is stored and the certificate disposed before deciding, so its
                    // handle is released whether Verify passes, fails or throws.
                    valid = certificate.Verify();
                }
                if (valid)
                {
                    return;
                }
                _loggingChannel.Log(() => "Custom SSL certificate is invalid.");
                throw new InvalidOperationException("The certificate at the specified path is invalid.");
            }
            catch (CryptographicException ex)
            {
                _loggingChannel.LogException(() => "Custom SSL certificate is invalid.", ex);
                throw;
            }
        }
    }
}
