// Stand-in for the headless translation host: its start. It serves the broker's gRPC service on the broker's pipe (outside
// Windows a pipe is a Unix socket in the temporary folder, named as the broker names it there) and prints READY. as the broker awaits.
//   ATFRevitRCEHost rcePath [brokerCallerPid lcid timeoutSeconds]    rcePath: the folder of the host program (stubs/Host, Host.exe)
using System;
using System.IO;
using ATFRevitGrpcInterface;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace ATFRevitRCEHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var engine = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, ".."));
            var lcid = args.Length > 2 && int.TryParse(args[2], out var language) ? language : 0;
            var socket = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + Common.Pipe.Replace('/', '_'));
            // One host serves the pipe: a running one keeps it, a stale socket file is taken over.
            using (var probe = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.Unix, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Unspecified))
            {
                try
                {
                    probe.Connect(new System.Net.Sockets.UnixDomainSocketEndPoint(socket));
                    Console.Error.WriteLine($"A host already serves {Common.Pipe}.");
                    return 1;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    File.Delete(socket);
                }
            }

            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.ListenUnixSocket(socket, listen => listen.Protocols = HttpProtocols.Http2));
            builder.Services.AddGrpc();
            builder.Services.AddSingleton(new RceConnector(engine, lcid));
            var app = builder.Build();
            app.MapGrpcService<RceConnector>();
            app.Services.GetRequiredService<RceConnector>().Stop = app.Lifetime.StopApplication;
            app.Start();
            Console.WriteLine($"engine {engine}, pipe {Common.Pipe} at {socket}");
            Console.WriteLine("READY.");
            app.WaitForShutdown();
            return 0;
        }
    }
}
