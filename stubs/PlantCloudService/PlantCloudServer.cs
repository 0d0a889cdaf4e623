// Stand-in for the cloud P&ID services: an HTTP server on this machine that serves the plant projects of a JSON file
// (see examples/pnid-project.json) to the OData client, the plant clients and the modeler's own requests:
//   GET  p360data/Projects('P')/DataSets('PnID')/Tables('T')/Rows?$filter=..&$expand=..&$orderby=C   OData: the file's
//        entity tree ("Projects", and under each entity its collections), an entity by its "Id"; a collection answers
//        {"value":[...]} a page at a time ("pageSize", "@odata.nextLink" with $skip); a collection of entities with an
//        "Id" is a navigation property, left out of an entry unless $expand names it; a type cast segment (a.b.C) is passed over
//   GET  plant-projects/hubs                         the hubs ("hubs" of the file, without their projects)
//   POST plant-projects/hubs/H/projects/jobs         starts the job that lists the hub's projects: {"jobId"}
//   GET  plant-notification/jobs/J                   the job: Status Completed, Data the projects as JSON text (Failed for an unknown hub)
//   GET  oss/buckets/B/objects/O                     a stored file ("objects": bucket, key, text or base64 data), for the
//                                                    project's storage namespace (header x-ads-acm-namespace) only
//   GET  ds/thumbnails/URN?width=..&height=..        a drawing version's thumbnail (PNG; "thumbnails" by version URN; URN URL-safe base64)
// A call without a bearer token answers 401; an unknown entity, hub, job, object or thumbnail 404.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace PlantCloudService
{
    /// <summary>
    /// Handles requests one at a time on a background loop, under a lock on the data. The path's
    /// first segment routes each request either to an OData walk over the data's entity tree or to
    /// the hub, job, stored-object and thumbnail handlers. Any exception in routing becomes a 400
    /// with a message body.
    /// </summary>
    public class PlantCloudServer : IDisposable
    {
        private static readonly Regex s_segment = new Regex(@"^([^()]+)(?:\((.*)\))?$");
        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, JObject> m_jobs = new Dictionary<string, JObject>();

        /// <summary>Serves the data at the address's scheme, host and port, e.g. http://localhost:48095/.</summary>
        public PlantCloudServer(JObject data, Uri address)
        {
            Data = data;
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

        public JObject Data { get; }

        public void Start()
        {
            m_listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            m_listener.Close();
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
                    object body;
                    try
                    {
                        lock (Data)
                        {
                            (status, body) = Route(context.Request);
                        }
                    }
                    catch (Exception e)
                    {
                        (status, body) = (HttpStatusCode.BadRequest, Message(e.Message));
                    }
                    response.StatusCode = (int)status;
                    var bytes = body as byte[] ?? Encoding.UTF8.GetBytes(body.ToString());
                    response.ContentType = body is byte[] ? "application/octet-stream" : "application/json";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private (HttpStatusCode, object) Route(HttpListenerRequest request)
        {
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            // Any bearer token with some text after the scheme is accepted here, whereas the real
            // services also check that the token is valid.
            if (!authorization.StartsWith("Bearer ") || authorization.Trim().Length == "Bearer".Length)
            {
                return (HttpStatusCode.Unauthorized, Message("No bearer token."));
            }
            var segments = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var service = segments[0];
            var rest = segments.Skip(1).ToArray();
            switch (service)
            {
                case "p360data":
                    return OData(request, rest);
                case "plant-projects" when rest.Length == 1 && rest[0] == "hubs":
                    return (HttpStatusCode.OK, new JArray(Hubs.Select(hub => new JObject(hub.Properties().Where(p => p.Name != "projects")))));
                case "plant-projects" when rest.Length == 4 && rest[0] == "hubs" && rest[2] == "projects" && rest[3] == "jobs" && request.HttpMethod == "POST":
                    var hub = Hubs.FirstOrDefault(h => (string)h["A360HubId"] == rest[1]);
                    var job = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Status"] = hub == null ? "Failed" : "Completed" };
                    job["Data"] = hub == null ? null : (hub["projects"] ?? new JArray()).ToString();
                    m_jobs[(string)job["Id"]] = job;
                    return (HttpStatusCode.OK, new JObject { ["jobId"] = job["Id"] });
                case "plant-notification" when rest.Length == 2 && rest[0] == "jobs":
                    return m_jobs.TryGetValue(rest[1], out var found) ? (HttpStatusCode.OK, (object)found) : (HttpStatusCode.NotFound, Message("No such job."));
                case "oss" when rest.Length == 4 && rest[0] == "buckets" && rest[2] == "objects":
                    return StoredObject(rest[1], rest[3], request.Headers["x-ads-acm-namespace"]);
                case "ds" when rest.Length == 2 && rest[0] == "thumbnails":
                    return Thumbnail(rest[1]);
            }
            return (HttpStatusCode.NotFound, Message("No such endpoint."));
        }

        private IEnumerable<JObject> Hubs => (Data["hubs"] ?? new JArray()).Children<JObject>();

        private (HttpStatusCode, object) StoredObject(string bucket, string key, string acmNamespace)
        {
            var project = (Data["Projects"] ?? new JArray()).Children<JObject>().FirstOrDefault(p => (string)p["Bucket"] == bucket);
            if (project != null && (string)project["Namespace"] != acmNamespace)
            {
                return (HttpStatusCode.Forbidden, Message("The bucket is not in this namespace."));
            }
            var stored = (Data["objects"] ?? new JArray()).Children<JObject>().FirstOrDefault(o => (string)o["bucket"] == bucket && (string)o["key"] == key);
            if (stored == null)
            {
                return (HttpStatusCode.NotFound, Message("No such object."));
            }
            return (HttpStatusCode.OK, stored["data"] != null ? Convert.FromBase64String((string)stored["data"]) : Encoding.UTF8.GetBytes((string)stored["text"] ?? string.Empty));
        }

        private (HttpStatusCode, object) Thumbnail(string safeUrn)
        {
            var base64 = safeUrn.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            var urn = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            // The width and height query values are not read here, so every request for a URN gets
            // the same stored PNG whatever size it asks for.
            var png = (string)Data["thumbnails"]?[urn];
            return png == null ? (HttpStatusCode.NotFound, Message("No thumbnail of " + urn)) : (HttpStatusCode.OK, (object)Convert.FromBase64String(png));
        }

        private (HttpStatusCode, object) OData(HttpListenerRequest request, string[] path)
        {
            JToken current = new JObject { ["Projects"] = Data["Projects"] ?? new JArray() };
            foreach (var segment in path.Where(s => s.Length > 0))
            {
                var match = s_segment.Match(segment);
                if (!match.Groups[2].Success && segment.Contains("."))
                {
                    continue;
                }
                var items = (current as JObject)?[match.Groups[1].Value] as JArray;
                if (items == null)
                {
                    return (HttpStatusCode.NotFound, Message("No such collection: " + segment));
                }
                current = items;
                if (match.Groups[2].Success)
                {
                    var key = match.Groups[2].Value;
                    key = key.StartsWith("'") ? key.Substring(1, key.Length - 2).Replace("''", "'") : key;
                    current = items.Children<JObject>().FirstOrDefault(item => (string)item["Id"] == key);
                    if (current == null)
                    {
                        return (HttpStatusCode.NotFound, Message("No such entity: " + segment));
                    }
                }
            }
            var query = request.QueryString;
            var expand = (query["$expand"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
            if (current is JObject entry)
            {
                var single = Project(entry, expand);
                single.AddFirst(new JProperty("@odata.context", "$metadata#$entity"));
                return (HttpStatusCode.OK, single);
            }
            IEnumerable<JObject> entries = current.Children<JObject>();
            if (query["$filter"] != null)
            {
                var filter = new ODataFilter(query["$filter"]);
                entries = entries.Where(filter.Matches);
            }
            // The whole $orderby value is used as one property name. OData forms such as "Name
            // desc" or several comma-separated keys therefore look up a missing property, and the
            // entries stay in filtered order. $top, $select and $count are not read either.
            var order = query["$orderby"];
            if (order != null)
            {
                entries = entries.OrderBy(e => e, Comparer<JObject>.Create((a, b) => ODataFilter.Compare(a[order], b[order])));
            }
            var all = entries.ToList();
            var skip = int.Parse(query["$skip"] ?? "0");
            var pageSize = (int?)Data["pageSize"] ?? 100;
            var page = new JObject
            {
                ["@odata.context"] = "$metadata#" + path.LastOrDefault(),
                ["value"] = new JArray(all.Skip(skip).Take(pageSize).Select(e => Project(e, expand))),
            };
            if (skip + pageSize < all.Count)
            {
                var options = query.AllKeys.Where(k => k != "$skip").Select(k => k + "=" + Uri.EscapeDataString(query[k])).ToList();
                options.Add("$skip=" + (skip + pageSize));
                page["@odata.nextLink"] = request.Url.GetLeftPart(UriPartial.Path) + "?" + string.Join("&", options);
            }
            return (HttpStatusCode.OK, page);
        }

        /// <summary>An entry as the service answers it: its navigation collections only where $expand names them, themselves without theirs.</summary>
        private static JObject Project(JObject entity, ICollection<string> expand)
        {
            var result = new JObject();
            foreach (var property in entity.Properties())
            {
                var navigation = property.Value is JArray items && items.First is JObject first && first["Id"] != null;
                if (!navigation)
                {
                    result.Add(property.Name, property.Value.DeepClone());
                }
                else if (expand.Contains(property.Name))
                {
                    result.Add(property.Name, new JArray(((JArray)property.Value).Children<JObject>().Select(e => Project(e, new string[0]))));
                }
            }
            return result;
        }

        private static JObject Message(string text) => new JObject { ["message"] = text };
    }
}
