// Stand-in for the cloud model service: its start.
//   CloudModelService.exe MODELS.json [ADDRESS]   (address default http://localhost:48086/)
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CloudModelService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = new Uri(args.Length > 1 ? args[1] : "http://localhost:48086/");
            using (var server = new ModelServer(JObject.Parse(File.ReadAllText(args[0])), address))
            {
                server.Start();
                Console.WriteLine($"serving the models of {args[0]} at {address}; Ctrl+C stops");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
