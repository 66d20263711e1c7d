// Stand-in for the remote update package server, which cannot be had here: a small HTTP server on 127.0.0.1
// that serves the files of one folder (GET /<name>); a file that is not there gives 404.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.PackageServer;

public sealed class PackageServer : IAsyncDisposable
{
    private readonly WebApplication _app;

    private PackageServer(string folder)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0));
        _app = builder.Build();
        _app.MapGet("/{name}", (string name) =>
        {
            var file = Path.Combine(folder, Path.GetFileName(name));
            return File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
        });
    }

    /// <summary>The server's address, e.g. http://127.0.0.1:43125/ (the value for setting RemoteUpdate:PackageServerUri).</summary>
    public Uri Uri => new(_app.Urls.First() + "/");

    /// <summary>Starts a server for the files of the given folder.</summary>
    public static async Task<PackageServer> StartAsync(string folder)
    {
        var server = new PackageServer(folder);
        await server._app.StartAsync();
        return server;
    }

    public ValueTask DisposeAsync() => _app.DisposeAsync();
}
