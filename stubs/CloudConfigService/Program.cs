// Stand-in for the cloud configuration service: its start.
//   CloudConfigService.exe FOLDER [ADDRESS]   (address default http://localhost:48084/)
using System;
using System.Threading;

namespace CloudConfigService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48084/");
            using (var server = new ConfigServer(args[0], address))
            {
                server.Start();
                Console.WriteLine($"serving {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
