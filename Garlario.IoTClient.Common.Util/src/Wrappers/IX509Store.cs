/*
 * A certificate store: Open with the given flags, then read Certificates; Dispose releases it.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IX509Store : IDisposable
    {
        X509Certificate2Collection Certificates { get; }

        void Open(OpenFlags openFlags);
    }
}
