// Stand-in for the cloud management service: an HTTP server on this machine that keeps the projects of a
// JSON file, {"projects":[{"id","name","version"}]}, and answers the management client's calls:
//   GET  .../v1/users/U            the user's entitlements: as a licence server's stand-in, none for every user
//   POST .../v1/projects/search    the projects whose version is in {"versionFilter":[...]} (all when it is empty)
//   GET  .../v1/projects/P         the project
//   POST .../v1/projects           creates the project of the body (a new id when it has none)
// It also answers the gateway's data-management calls on the hubs of the file ({"hubs":[{"id","name","region","projects":[{"id","name",
// "folders":[{"id","name","folders":[...],"items":[{"id","displayName","extension":{"type"},"modelGuid"}]}]}]}]}):
//   GET  .../dm/hubs                              the hubs
//   GET  .../dm/hubs/H/projects                   the hub's projects
//   GET  .../dm/hubs/H/projects/P/topFolders      the project's top folders
//   GET  .../dm/projects/P/folders/F/contents     the folder's folders and items
// and the gateway's notification service, when the file has its messaging settings ({"notification":{"subscribeKey","cipherKey",
// "heartbeatInterval","presenceTimeout"}}):
//   GET  .../notification/v2/channel/configuration               the messaging settings
//   GET  .../notification/v2/projects/P/models/M/channel         the model's channel (one a model: "P.M")
// A call without a bearer token answers 401; an unknown project, hub or folder 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudManagementService
{
    /// <summary>
    /// Start opens the listener and leaves a background loop that takes one request at a time until
    /// the listener closes, when the awaited call throws and the loop ends. Each request is routed
    /// while holding a lock on Data, and any exception in routing, such as a body that isn't JSON
    /// or an id that Guid.Parse rejects, becomes a 400 with the exception's message. Route checks
    /// the bearer header first, so a header of just "Bearer " also answers 401. It then tries the
    /// hub, folder, notification and v1 patterns against the path, in that order. Find compares ids
    /// ignoring case, while hub projects and folders match exactly. A POST whose id is missing or
    /// the empty GUID is stored under a fresh id.
    /// </summary>
    public class ManagementServer : IDisposable
    {
        private static readonly Regex s_hubRoute = new Regex(@"dm/hubs(?:/([^/]+)/projects(?:/([^/]+)/topFolders)?)?/?$");
        private static readonly Regex s_folderRoute = new Regex(@"dm/projects/([^/]+)/folders/([^/]+)/contents/?$");
        private static readonly Regex s_notificationRoute = new Regex(@"notification/v2/(?:projects/([^/]+)/models/([^/]+)/channel|channel/configuration)/?$");
        private static readonly Regex s_route = new Regex(@"v1/(users|projects)(?:/([^/]+))?/?$");
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Serves the data at the address's scheme, host and port, e.g. http://localhost:48087/.</summary>
        public ManagementServer(JObject data, Uri address)
        {
            Data = data;
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

        /// <summary>The projects as they stand.</summary>
        public JObject Data { get; }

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
                    HttpStatusCode status;
                    JToken body;
                    try
                    {
                        lock (Data)
                        {
                            (status, body) = Route(context.Request);
                        }
                    }
                    catch (Exception e)
                    {
                        (status, body) = (HttpStatusCode.BadRequest, new JObject { ["message"] = e.Message });
                    }
                    response.StatusCode = (int)status;
                    var bytes = Encoding.UTF8.GetBytes(body.ToString());
                    response.ContentType = "application/json";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private (HttpStatusCode, JToken) Route(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("Bearer ") || authorization.Length == "Bearer ".Length)
            {
                return (HttpStatusCode.Unauthorized, new JObject { ["message"] = "No bearer token." });
            }
            var hubRoute = s_hubRoute.Match(request.Url.AbsolutePath);
            if (hubRoute.Success)
            {
                if (!hubRoute.Groups[1].Success)
                {
                    return (HttpStatusCode.OK, new JObject { ["hubs"] = new JObject { ["data"] = Data["hubs"] ?? new JArray() } });
                }
                var hub = Find("hubs", hubRoute.Groups[1].Value);
                if (hub == null || !hubRoute.Groups[2].Success)
                {
                    return hub == null
                        ? (HttpStatusCode.NotFound, new JObject { ["message"] = "No such hub." })
                        : (HttpStatusCode.OK, new JObject { ["projects"] = hub["projects"] ?? new JArray() });
                }
                var hubProject = hub["projects"]?.Children<JObject>().FirstOrDefault(p => (string)p["id"] == hubRoute.Groups[2].Value);
                return hubProject == null
                    ? (HttpStatusCode.NotFound, new JObject { ["message"] = "No such project." })
                    : (HttpStatusCode.OK, new JObject { ["folders"] = hubProject["folders"] ?? new JArray() });
            }
            var folderRoute = s_folderRoute.Match(request.Url.AbsolutePath);
            if (folderRoute.Success)
            {
                var folderId = Uri.UnescapeDataString(folderRoute.Groups[2].Value);
                var folder = Data.SelectTokens("$.hubs[*].projects[*]").FirstOrDefault(p => (string)p["id"] == Uri.UnescapeDataString(folderRoute.Groups[1].Value))
                    ?.SelectTokens("$..folders[*]").FirstOrDefault(f => (string)f["id"] == folderId);
                return folder == null
                    ? (HttpStatusCode.NotFound, new JObject { ["message"] = "No such folder." })
                    : (HttpStatusCode.OK, new JObject { ["folders"] = folder["folders"] ?? new JArray(), ["folderItems"] = folder["items"] ?? new JArray() });
            }
            var notificationRoute = s_notificationRoute.Match(request.Url.AbsolutePath);
            if (notificationRoute.Success)
            {
                return !(Data["notification"] is JObject notification) ? (HttpStatusCode.NotFound, new JObject { ["message"] = "No notification service." })
                    : notificationRoute.Groups[1].Success ? (HttpStatusCode.OK, new JObject { ["channelId"] = $"{notificationRoute.Groups[1].Value}.{notificationRoute.Groups[2].Value}" })
                    : (HttpStatusCode.OK, notification);
            }
            var route = s_route.Match(request.Url.AbsolutePath);
            if (!route.Success)
            {
                return (HttpStatusCode.NotFound, new JObject { ["message"] = "No such endpoint." });
            }
            var body = request.HasEntityBody ? JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()) : new JObject();
            var id = route.Groups[2].Value;
            if (route.Groups[1].Value == "users")
            {
                return (HttpStatusCode.OK, new JObject
                {
                    ["isAuthorized"] = false,
                    ["isAuthorizedWithSingleUserCloudModels"] = false,
                });
            }
            var projects = (JArray)(Data["projects"] ?? (Data["projects"] = new JArray()));
            if (id == "search")
            {
                var versions = (body.GetValue("versionFilter", StringComparison.OrdinalIgnoreCase) as JArray)?.Values<string>().ToList();
                return (HttpStatusCode.OK, new JObject
                {
                    ["projects"] = new JArray(projects.Where(p => versions == null || versions.Count == 0 || versions.Contains(((JObject)p).GetValue("version", StringComparison.OrdinalIgnoreCase)?.ToString()))),
                });
            }
            if (id.Length > 0)
            {
                var project = Find("projects", id);
                return project == null
                    ? (HttpStatusCode.NotFound, new JObject { ["message"] = "No such project." })
                    : (HttpStatusCode.OK, new JObject { ["project"] = project });
            }
            var newId = body.GetValue("id", StringComparison.OrdinalIgnoreCase);
            if (newId == null || Guid.Parse((string)newId) == Guid.Empty)
            {
                body.Remove(newId?.Parent is JProperty property ? property.Name : "id");
                body["id"] = Guid.NewGuid().ToString();
            }
            projects.Add(body);
            return (HttpStatusCode.Created, new JObject { ["project"] = body });
        }

        private JObject Find(string list, string id) =>
            Data[list]?.Children<JObject>().FirstOrDefault(item => string.Equals((string)item.GetValue("id", StringComparison.OrdinalIgnoreCase), id, StringComparison.OrdinalIgnoreCase));

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
