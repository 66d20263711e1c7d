/*
 * Entry point. The bootstrapper is started to obtain the module registry, creates the application,
 * and MainAsync runs with the arguments and registry; the bootstrapper is disposed only after
 * MainAsync completes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Core.IoTClient.Bootstrapper;

namespace Garlario.IoTClient.Core.IoTClient;

/// <summary>
/// Program.
/// </summary>
public class Program
{
    /// <summary>
    /// Protected, so the class cannot be constructed directly but can still be derived from.
    /// </summary>
    protected Program()
    {
    }

    /// <summary>
    /// Mains the specified arguments.
    /// </summary>
    /// <param name="args">The arguments.</param>
    private static async Task Main(string[] args)
    {
        using var bootstrapper = new Bootstrapper.Bootstrapper();
        var moduleRegistry = bootstrapper.Start();
        var app = bootstrapper.CreateApplication();

        await app.MainAsync(args, moduleRegistry);
    }
}
