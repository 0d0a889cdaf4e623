// Stand-in for the cloud management service: its start.
//   CloudManagementService.exe DATA.json [ADDRESS]   (address default http://localhost:48087/)
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudManagementService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48087/");
            using (var server = new ManagementServer(JObject.Parse(File.ReadAllText(args[0])), address))
            {
                server.Start();
                Console.WriteLine($"serving the projects of {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
