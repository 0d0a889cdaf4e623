// Stand-in for the local proactive cache (PAC) service: a service on this machine that takes the cache activities of the cloud
// model clients (one-way, each an activity and a '|'-separated context) and keeps the models' stream files in the local cache
// folder, CACHE/PROJECT/MODEL/EPISODE/FILE, where the clients copy them from:
//   BeginSync      project|model|clientModel|episode|-1|version|readOption|region[|versionUrn]: the stream files asked for next
//                  are cached for the local copy's version episode
//   RequestStream  project|model|file|region: the file is fetched from the model's storage (STORAGE/data/PROJECT/MODEL/FILE)
//                  into the cache; FILE.tmp stands beside it while it is written
//   Touch          project|model|region[|versionUrn|projectId]: the model's cache folder is marked as used now
// It is reached over HTTP: this machine's WCF can't carry the named pipe the real service listens on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.ServiceModel;

namespace PacService
{
    [ServiceContract(Name = "IPacService")]
    public interface IPacService
    {
        [OperationContract(IsOneWay = true)]
        void SendActivity(string activity, string context);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class PacServer : IPacService, IDisposable
    {
        private static readonly HttpClient s_http = new HttpClient();
        private readonly Dictionary<string, string> m_episodes = new Dictionary<string, string>();
        private readonly Uri m_storage;
        private readonly ServiceHost m_host;

        public PacServer(string cacheFolder, Uri storage, Uri address)
        {
            CacheFolder = cacheFolder;
            m_storage = storage;
            m_host = new ServiceHost(this);
            m_host.AddServiceEndpoint(typeof(IPacService), new BasicHttpBinding(), address);
        }

        public string CacheFolder { get; }

        public void Start() => m_host.Open();

        public void SendActivity(string activity, string context)
        {
            Console.WriteLine($"PAC {activity} {context}");
            var fields = context.Split('|');
            var model = Path.Combine(CacheFolder, fields[0], fields[1]);
            lock (m_episodes)
            {
                switch (activity)
                {
                    case "BeginSync":
                        m_episodes[model] = fields[3];
                        break;
                    case "Touch":
                        Directory.SetLastWriteTimeUtc(Directory.CreateDirectory(model).FullName, DateTime.UtcNow);
                        break;
                    case "RequestStream" when m_episodes.TryGetValue(model, out var episode):
                        Fetch(new Uri(m_storage, $"data/{fields[0]}/{fields[1]}/{Uri.EscapeDataString(fields[2])}"), Path.Combine(model, episode, fields[2]));
                        break;
                }
            }
        }

        private static void Fetch(Uri source, string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temp = file + ".tmp";
            File.WriteAllText(temp, string.Empty);
            try
            {
                using (var response = s_http.GetAsync(source).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Console.WriteLine($"PAC {source}: {(int)response.StatusCode}");
                        return;
                    }
                    File.WriteAllBytes(file, response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                }
            }
            finally
            {
                File.Delete(temp);
            }
        }

        public void Dispose()
        {
            if (m_host.State == CommunicationState.Opened)
                m_host.Close();
            else
                m_host.Abort();
        }
    }
}
