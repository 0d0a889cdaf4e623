// Stand-in for the user-profile service and its profile page: an HTTP server on this machine. A GET answers the profile
// page (no page script runs here); a POST to /userprofile answers the profile query (GraphQL) for the user ids of its
// filter, from a JSON file of profiles keyed by user id, read at each query. A query without a bearer token answers 401.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UserProfileService
{
    public class ProfileServer : IDisposable
    {
        private readonly string m_profilesFile;
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Serves at the address's scheme, host and port, e.g. http://localhost:48053/.</summary>
        public ProfileServer(string profilesFile, Uri address)
        {
            m_profilesFile = Path.GetFullPath(profilesFile);
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

        /// <summary>Stand-in plumbing: how many profile queries were answered.</summary>
        public int Queries { get; private set; }

        public void Start()
        {
            m_listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                using (var response = context.Response)
                {
                    var (status, type, body) = Answer(context.Request);
                    var bytes = Encoding.UTF8.GetBytes(body);
                    response.StatusCode = (int)status;
                    response.ContentType = type;
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private (HttpStatusCode, string, string) Answer(HttpListenerRequest request)
        {
            if (request.HttpMethod == "GET")
            {
                return (HttpStatusCode.OK, "text/html", "<html><body>Profile page</body></html>");
            }
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/userprofile")
            {
                return (HttpStatusCode.NotFound, "application/json", "{\"errors\":[{\"message\":\"not found\"}]}");
            }
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || authorization.Trim().Length == "Bearer".Length)
            {
                return (HttpStatusCode.Unauthorized, "application/json", "{\"errors\":[{\"message\":\"unauthorized\"}]}");
            }
            Queries++;
            JObject query;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                query = JObject.Parse(reader.ReadToEnd());
            }
            var profiles = JObject.Parse(File.ReadAllText(m_profilesFile));
            var found = (query.SelectToken("variables.filter.userIds") ?? new JArray()).Select(id => (string)id)
                .Where(id => id != null && profiles[id] != null)
                .Select(id => new JObject
                {
                    ["userId"] = id,
                    ["userName"] = profiles[id]["userName"],
                    ["personalInfo"] = new JObject
                    {
                        ["professionalInfo"] = new JObject
                        {
                            ["additionalProfessionalInfo"] = new JObject
                            {
                                ["roleId"] = profiles[id]["roleId"],
                                ["roleLastModified"] = profiles[id]["roleLastModified"],
                                ["industryLastModified"] = profiles[id]["industryLastModified"],
                            },
                        },
                    },
                });
            return (HttpStatusCode.OK, "application/json", new JObject { ["data"] = new JObject { ["userProfile"] = new JArray(found) } }.ToString());
        }

        public void Dispose() => m_listener.Close();
    }
}
