// Stand-in for the cloud P&ID services: its start.
//   PlantCloudService.exe DATA.json [ADDRESS]   (address default http://localhost:48095/)
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PlantCloudService
{
    /// <summary>
    /// Reads the data file once, so edits to it need a restart.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48095/");
            using (var server = new PlantCloudServer(JObject.Parse(File.ReadAllText(args[0])), address))
            {
                server.Start();
                Console.WriteLine($"serving the plant projects of {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
