// Stand-in for the local proactive cache (PAC) service: its start.
//   PacService.exe CACHEFOLDER STORAGE [ADDRESS]   (storage: the model service, e.g. http://localhost:48086/;
//                                                  address default http://localhost:48093/PacService)
using System;
using System.Threading;

namespace PacService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 2 ? args[2] : "http://localhost:48093/PacService");
            using (var server = new PacServer(args[0], new Uri(args[1]), address))
            {
                server.Start();
                Console.WriteLine($"caching the stream files of {args[1]} in {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
