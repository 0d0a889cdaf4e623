// Stand-in for the cloud load-combination analysis service: its start.
//   LCASService.exe FOLDER [ADDRESS]   (address default http://localhost:48035/)
using System;
using System.Threading;

namespace LCASService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48035/");
            using (var server = new AnalysisServer(args[0], address))
            {
                server.Start();
                Console.WriteLine($"serving {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
