using System;
using System.Collections.Generic;
using System.Net;

namespace Garlario.IoTClient.Common.Util
{
    /// <summary>
    /// Provides the connection settings of the IoT client (proxy, certificate, connection string, cloud settings).
    /// </summary>
    public interface IConnectionSettingsProvider
    {
        bool TryGetConfiguredProxy(out IWebProxy configuredWebProxy);

        bool TryGetValidCustomerCertificatePath(out string configuredCertificateFilePath);

        bool TryGetConnectionString(out string configuredConnectionString);

        bool TryGetConnectionTestUri(out Uri connectionTestUri);

        bool TryGetCloudOperationTimeoutInMs(out uint cloudOperationTimeoutInMs);

        bool TryGetWhitelistedHttpStatusCodes(out HashSet<HttpStatusCode> whiteListedHttpStatusCodes);
    }
}
