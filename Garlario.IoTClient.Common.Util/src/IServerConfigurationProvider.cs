using System;

namespace Garlario.IoTClient.Common.Util
{
    /// <summary>
    /// Provides the address of the local gRPC service and the trusted root certificates as PEM text.
    /// </summary>
    public interface IServerConfigurationProvider
    {
        Uri GetAddress();

        string GetCertificateAsString();
    }
}
