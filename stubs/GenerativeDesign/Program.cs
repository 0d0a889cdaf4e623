// Stand-in for the player program that the script-player add-ins start: it runs each graph (.dyn) of its samples folder (--samples) through the host's player server (at --port), as a user playing each
// once, and writes what came back to player.log in its user data folder (--user-data-dir). No window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenerativeDesign
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            foreach (var arg in args)
            {
                var split = arg.TrimStart('-').Split(new[] { '=' }, 2);
                options[split[0]] = split.Length > 1 ? split[1].Trim('"') : "true";
            }
            if (!options.TryGetValue("port", out var port))
            {
                Console.WriteLine("player: no --port of the host's player server");
                return 1;
            }
            var log = new List<string>();
            void Say(string line)
            {
                Console.WriteLine("player: " + line);
                log.Add(line);
            }
            var server = $"http://localhost:{port}/";
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var mode = options.TryGetValue("startMode", out var startMode) ? $"{options["appMode"]} ({startMode})" : options.TryGetValue("appMode", out var appMode) ? appMode : "player";
                Say($"{mode} started for {options.GetValueOrDefault("docname")}, language {options.GetValueOrDefault("lang")}, samples {options.GetValueOrDefault("samples")}");
                var samples = options.GetValueOrDefault("samples");
                foreach (var graph in Directory.Exists(samples) ? Directory.GetFiles(samples, "*.dyn").OrderBy(f => f) : Enumerable.Empty<string>())
                {
                    var run = new JObject { ["Target"] = new JObject { ["Path"] = graph, ["ForceReopen"] = true } };
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var result = JObject.Parse(client.UploadString(server + "graph/run", run.ToString()));
                    var outputs = (result["Info"]?["Outputs"] as JArray ?? new JArray()).Select(o => $"{o["Name"]} = {o["Value"]?.ToString(Formatting.None)}");
                    var issues = (result["Info"]?["Issues"] as JArray ?? new JArray()).Select(i => (string)i["Message"]);
                    Say($"ran {Path.GetFileName(graph)}: {result["Status"]}; {string.Join(", ", outputs.Concat(issues))}");
                }
            }
            if (options.TryGetValue("user-data-dir", out var userData))
            {
                Directory.CreateDirectory(userData);
                File.WriteAllLines(Path.Combine(userData, "player.log"), log);
            }
            return 0;
        }

        private static string GetValueOrDefault(this Dictionary<string, string> options, string key) => options.TryGetValue(key, out var value) ? value : null;
    }
}
