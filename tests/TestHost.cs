using System.IO;
using Host;
using Newtonsoft.Json.Linq;

// The host stand-in keeps some state for the whole process, as the host does (raised external events, command ids):
// tests run one at a time, each with its own session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the host stand-in with the add-ins of the named manifests, as the program does.</summary>
    internal static class TestHost
    {
        public static HostSession Start(StringWriter output, params string[] manifests)
        {
            var session = new HostSession(output);
            session.LoadAddIns(HostSession.AddInsFolder, m => System.Array.IndexOf(manifests, Path.GetFileNameWithoutExtension(m.File)) >= 0);
            return session;
        }

        public static JObject Model(params JObject[] elements) => new JObject { ["title"] = "Test", ["elements"] = new JArray(elements) };
    }
}
