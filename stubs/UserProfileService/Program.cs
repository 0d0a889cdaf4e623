// Stand-in for the user-profile service and its profile page: its start.
//   UserProfileService.exe PROFILES.json [ADDRESS]   (address default http://localhost:48053/)
using System;
using System.Threading;

namespace UserProfileService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48053/");
            using (var server = new ProfileServer(args[0], address))
            {
                server.Start();
                Console.WriteLine($"serving the profiles of {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
