// Stand-in for the cloud rendering service: its start.
//   RenderService.exe FOLDER [ADDRESS]   (address default http://localhost:48064/, as the render add-in's settings name it)
using System;
using System.Threading;

namespace RenderService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48064/");
            using (var server = new RenderServer(args[0], address))
            {
                server.Start();
                Console.WriteLine($"serving {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
