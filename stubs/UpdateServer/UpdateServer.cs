// Stand-in for the update server: serves the files of one folder over HTTP on 127.0.0.1, byte
// ranges included, through ASP.NET Core's static files (SDK shared framework, no package).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

/// <summary>
/// Serves a folder on 127.0.0.1; port 0 picks a free port. Dispose stops it.
/// </summary>
public sealed class UpdateServer : IDisposable
{
    private readonly WebApplication _app;

    private UpdateServer(string folder, int port)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = folder });
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);

        _app = builder.Build();
        // With IgnoreRanges set, every request is answered with the whole file.
        _app.Use((context, next) =>
        {
            if (IgnoreRanges)
            {
                context.Request.Headers.Remove("Range");
            }
            return next(context);
        });
        _app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(folder),
            ServeUnknownFileTypes = true,
            DefaultContentType = "application/octet-stream",
        });
    }

    /// <summary>Base URL with a trailing slash, e.g. http://127.0.0.1:5000/.</summary>
    public string Url { get; private set; }

    public bool IgnoreRanges { get; set; }

    public static UpdateServer Start(string folder, int port = 0)
    {
        var server = new UpdateServer(System.IO.Path.GetFullPath(folder), port);
        server._app.StartAsync().GetAwaiter().GetResult();
        var address = server._app.Services.GetService(typeof(Microsoft.AspNetCore.Hosting.Server.IServer)) as Microsoft.AspNetCore.Hosting.Server.IServer;
        server.Url = address.Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";
        return server;
    }

    public void WaitForShutdown()
    {
        _app.WaitForShutdownAsync().GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        _app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)_app).Dispose();
    }
}

internal static class Program
{
    /// <summary>Usage: UpdateServer &lt;folder&gt; [port]; runs until Ctrl+C.</summary>
    private static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: UpdateServer <folder> [port]");
            return 2;
        }

        using (var server = UpdateServer.Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 8080))
        {
            Console.WriteLine("Serving " + System.IO.Path.GetFullPath(args[0]) + " at " + server.Url);
            server.WaitForShutdown();
        }
        return 0;
    }
}
