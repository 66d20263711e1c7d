/*
 * Supplies a localhost service address and the machine's trusted root certificates as text.
 * GetAddress turns the port in the GARLARIO-IOT-CLIENT_GRPC_PORT environment variable into an
 * https address on localhost and reports every failure as ServiceAddressException.
 * GetCertificateAsString walks the LocalMachine Root store and writes each certificate as
 * commented header lines followed by the PEM block from ExportToPem.
 */
using System;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Common.Util
{
    /// <inheritdoc />
    public class ServerConfigurationProvider : IServerConfigurationProvider
    {
        private readonly IEnvironment _environment;
        private readonly IX509StoreFactory _x509StoreFactory;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="x509StoreFactory">The store factory.</param>
        public ServerConfigurationProvider(IEnvironment environment, IX509StoreFactory x509StoreFactory)
        {
            PreCondition.AssertNotNull(environment, nameof(environment));
            _environment = environment;
            _x509StoreFactory = x509StoreFactory;
        }

        /// <inheritdoc />
        public Uri GetAddress()
        {
            try
            {
                var grpcPort = _environment.GetEnvironmentVariable("GARLARIO-IOT-CLIENT_GRPC_PORT");
                // A missing variable is turned into an exception here so it is wrapped the same
                // way as a parse failure below.
                if (grpcPort == null) { throw new InvalidOperationException("Service port environment variable does not exist."); }

                var port = int.Parse(grpcPort, CultureInfo.InvariantCulture);
                return new Uri($@"https://localhost:{port}");
            }
            catch (Exception ex)
            {
                throw new ServiceAddressException(ex);
            }
        }

        /// <inheritdoc />
        public string GetCertificateAsString()
        {
            // string formatting is according to pem format
            var stringBuilder = new StringBuilder();

            // The store is disposed when the method returns, and an empty store yields an empty
            // string.
            using var store = _x509StoreFactory.CreateStore(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 cert in store.Certificates)
            {
                stringBuilder.AppendLine($"# Issuer: {cert.Issuer}\n# Subject: {cert.Subject}\n# Label: {cert.FriendlyName}\n# Serial: {cert.SerialNumber}\n# SHA1 Fingerprint: {cert.GetCertHashString()}\n{ExportToPem(cert)}\n");
            }

            return stringBuilder.ToString();
        }

        private static string ExportToPem(X509Certificate cert)
        {
            var builder = new StringBuilder();

            builder.AppendLine("-----BEGIN CERTIFICATE-----");
            // The DER bytes are Base64-encoded with a line break every 76 characters between the
            // BEGIN and END markers.
            builder.AppendLine(Convert.ToBase64String(cert.Export(X509ContentType.Cert), Base64FormattingOptions.InsertLineBreaks));
            builder.AppendLine("-----END CERTIFICATE-----");

            return builder.ToString();
        }
    }
}
