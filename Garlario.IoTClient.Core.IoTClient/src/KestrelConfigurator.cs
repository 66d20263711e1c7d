using System.Globalization;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using System.Security.Cryptography.X509Certificates;

namespace Garlario.IoTClient.Core.IoTClient;

/// <summary>
/// Configures the IoT-client's KestrelServer
/// </summary>
internal class KestrelConfigurator
{
    /// <summary>
    /// This is the current number of arguments that will be given
    /// to the application by the config file of the IoT-client.
    /// </summary>
    private const int CountOfCurrentAllowedAmountOfArgs = 2;

    private readonly ILoggingChannel _logger;

    /// <summary>
    /// Constructor
    /// </summary>
    public KestrelConfigurator(ILoggingChannel logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Configures the kestrelserver with or without a serverpassed certificate.
    /// </summary>
    internal void ConfigureKestrel(string[] args, WebApplicationBuilder builder)
    {
        // The first command-line argument is the port and the second is the certificate path.
        var serverPort = GetServerPort(args, builder);

        var serverCert = GetServerCert(args);

        if (serverCert != null)
        {
            builder.WebHost.ConfigureKestrel(options =>
            {
                // The server listens on localhost only, so it is not reachable from other
                // machines.
                options.ListenLocalhost(serverPort, configure => configure.UseHttps(serverCert));
            });
        }
        else
        {
            builder.WebHost.ConfigureKestrel(options =>
            {
                // Without a certificate file, Kestrel falls back to its default development
                // certificate and fails at startup if none is installed.
                options.ListenLocalhost(serverPort, configure => configure.UseHttps());
            });
        }
    }
    /// <summary>
    /// Gets the server port based on different configurations.
    /// </summary>
    private int GetServerPort(string[] args, WebApplicationBuilder builder)
    {
        // NumberStyles.None accepts digits only, so "+443", " 443" or "-1" fall through to
        // configuration.
        if (args.Length > 0 && int.TryParse(args[0], NumberStyles.None, new NumberFormatInfo(), out var numericValueOfPort))
        {
            return numericValueOfPort;
        }

        var environmentVariable = Constants.IoTClientGrpcPort;
        numericValueOfPort = builder.Configuration.GetValue<int>(environmentVariable);

        // A configured value of zero counts as unset.
        if (numericValueOfPort != default)
        {
            return numericValueOfPort;
        }

        _logger.Log(() => $"Cannot get or use the port from environment variables ({environmentVariable})", Severity.Error);
        _logger.Log(() => "IoT-Client runs at default port", Severity.Information);

        // The return value is always 0 here, and a localhost listen on port 0 gets a port chosen
        // by the operating system.
        return numericValueOfPort;
    }
    /// <summary>
    /// Retrieves the server certificate based on the provided arguments or predefined localhost certificate file.
    /// </summary>
    /// <param name="args">An array of string arguments. The certificate path should be included if required.</param>
    /// <returns>An instance of X509Certificate2 representing the server certificate, or null if no certificate is found.</returns>
    private static X509Certificate2 GetServerCert(string[] args)
    {
        // The certificate path in args[1] is used only when the file exists; otherwise the search
        // falls back to localhost.pfx in the working directory.
        if (args.Length >= CountOfCurrentAllowedAmountOfArgs && File.Exists(args[1]))
        {
            // The certificate is loaded without a password, so the file must not be
            // password-protected.
            return new X509Certificate2(args[1]);
        }

        string certificatePath = "localhost.pfx";

        if (File.Exists(certificatePath))
        {
            return new X509Certificate2(certificatePath);
        }

        return null; // No certificate found
    }
}
