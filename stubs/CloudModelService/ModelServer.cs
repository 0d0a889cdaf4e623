// Stand-in for the cloud model service: an HTTP server on this machine that keeps the cloud models of a JSON file
// (each with its users, the elements and worksets they own, its editing requests, and how many more calls find it
// busy) and answers the permissions calls of the model client:
//   GET  .../projects/P/models/M/permissions/users       the users that hold permissions
//   POST .../projects/P/models/M/permissions/relinquish  {"users":[id,...]}: those users give up what they own
//   POST .../projects/P/models/M/permissions             every permission of the model, in pages of PageSize owned elements;
//                                                         the first page also names the model's active-element snapshots
//                                                         ("aeSnapshots") to download, and the answer carries the model's
//                                                         "etag": asked again with it (If-None-Match), the answer is 304
//   POST {"operation","arguments"}                       a call of the model service's contract (the first argument the
//                                                         session token naming the project and model): single-user sessions
//                                                         (who holds one, begin, end, invalidate), whether the model exists
//                                                         and whether a local version is the latest ("version"); a read of the
//                                                         model's stored parts ("resources": type, number, revision, fileName,
//                                                         content) newer than the reader's version, their signed addresses and
//                                                         the read's end (the reader's local copy joins "clients"); the format of
//                                                         its data ("dataFormat", 2017 unless set); a write begun from the model's
//                                                         version by one writer at a time ("writer"), aborted, or committed as the
//                                                         new version with the parts it wrote, each with what was uploaded under
//                                                         its object's name; temporary storage credentials for the uploads; a
//                                                         save begun, its files uploaded and committed as the model's version
//                                                         ("savedFiles");
//   PUT  /BUCKET/KEY                                      an upload to the storage service, signed with such credentials
//                                                         a synchronization started ("syncing": the local copy); a new model of
//                                                         the token's identity ("singleUser" when its properties say so);
//                                                         a fault answers {"fault": contract name, "message"}
//   GET  .../snapshots/P/M/FILE, .../data/P/M/FILE        a snapshot's or stored part's file, at the signed address given
//   GET  .../projects/P/models/M                          the model: its name, when it was last synchronized and by whom
//   POST .../projects/P/models/M/publish                  publishes the latest version ("version"), at once or as a job that
//                                                         stays in progress for "publishPolls" status calls; the answer tells
//                                                         how often to poll ("pollFrequency" seconds)
//   GET  .../projects/P/models/M/publish/jobs/J           how the publish job stands
//   GET  .../projects/P/models/M/versions/V/publish       the published version (-1: the latest published)
//   POST .../projects/P/models/M/states                   whether the caller's local version is out of date, and the sync queue
//   GET  .../projects/P/models/M/data/versions/V          the stored parts as they stood at timeline version V, to be read
// A call without a bearer token answers 401; an unknown model 404 ModelMissing; a busy model 409 ModelAccessContention.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudModelService
{
    public class ModelServer : IDisposable
    {
        private static readonly Regex s_route = new Regex(@"projects/([^/]+)/models/([^/]+)/permissions(/users|/relinquish)?/?$");
        private static readonly Regex s_snapshotRoute = new Regex(@"(snapshots|data)/([^/]+)/([^/]+)/([^/]+)$");
        private static readonly Regex s_modelRoute = new Regex(@"projects/([^/]+)/models/([^/]+)(/publish/jobs/[^/]+|/publish|/versions/-?\d+/publish|/states|/data/versions/\d+)?/?$");
        private JObject m_headers = new JObject();
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Serves the models at the address's scheme, host and port, e.g. http://localhost:48086/.</summary>
        public ModelServer(JObject models, Uri address)
        {
            Models = models;
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

        /// <summary>The models as they stand: {"models":[{"projectGuid","modelGuid","busy","users","ownedElements","ownedWorksets","editingRequests"}]}.</summary>
        public JObject Models { get; }

        public int PageSize { get; set; } = 100;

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
                    m_headers = new JObject();
                    var (status, body) = Answer(context.Request);
                    response.StatusCode = (int)status;
                    foreach (var header in m_headers.Properties())
                    {
                        response.Headers[header.Name] = (string)header.Value;
                    }
                    var bytes = status == HttpStatusCode.NotModified ? new byte[0] : Encoding.UTF8.GetBytes(body.ToString());
                    response.ContentType = "application/json";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>A call that the server can't read answers 400, so that its caller is not left waiting.</summary>
        private (HttpStatusCode, JObject) Answer(HttpListenerRequest request)
        {
            try
            {
                return Route(request);
            }
            catch (Exception e)
            {
                return (HttpStatusCode.BadRequest, new JObject { ["message"] = e.Message });
            }
        }

        private (HttpStatusCode, JObject) Route(HttpListenerRequest request)
        {
            // A snapshot's address is signed: it needs no bearer token.
            if (s_snapshotRoute.Match(request.Url.AbsolutePath) is Match snapshotRoute && snapshotRoute.Success)
            {
                lock (Models)
                {
                    var list = snapshotRoute.Groups[1].Value == "data" ? "resources" : "aeSnapshots";
                    var snapshot = Find(snapshotRoute.Groups[2].Value, snapshotRoute.Groups[3].Value)?[list]?.Children<JObject>()
                        .FirstOrDefault(s => (string)s["fileName"] == Uri.UnescapeDataString(snapshotRoute.Groups[4].Value));
                    return snapshot?[list == "resources" ? "content" : "snapshot"] is JObject content ? (HttpStatusCode.OK, content) : (HttpStatusCode.NotFound, new JObject { ["message"] = "No such file." });
                }
            }
            var authorization = request.Headers["Authorization"] ?? string.Empty;
            if (request.HttpMethod == "PUT")
            {
                // An upload to the storage service, signed with temporary credentials that the model service handed out.
                lock (Models)
                {
                    var issued = (Models["credentials"] ?? new JArray()).Values<string>();
                    if (!issued.Any(key => authorization.Contains("Credential=" + key + "/")))
                    {
                        return (HttpStatusCode.Forbidden, new JObject { ["message"] = "The upload is not signed with credentials of the model service." });
                    }
                    var uploads = (JObject)(Models["uploads"] ?? (Models["uploads"] = new JObject()));
                    uploads[Uri.UnescapeDataString(request.Url.AbsolutePath.TrimStart('/'))] = new StreamReader(request.InputStream).ReadToEnd();
                    return (HttpStatusCode.OK, new JObject());
                }
            }
            if (!authorization.StartsWith("Bearer ") || authorization.Length == "Bearer ".Length)
            {
                return (HttpStatusCode.Unauthorized, new JObject { ["message"] = "No bearer token." });
            }
            var body = request.HasEntityBody ? JObject.Parse(new StreamReader(request.InputStream).ReadToEnd()) : new JObject();
            if (body["operation"] != null)
            {
                lock (Models)
                {
                    return ModelServiceCall((string)body["operation"], (JArray)body["arguments"], request.Url);
                }
            }
            var route = s_route.Match(request.Url.AbsolutePath);
            if (!route.Success && s_modelRoute.Match(request.Url.AbsolutePath) is Match modelRoute && modelRoute.Success)
            {
                lock (Models)
                {
                    return ModelRoute(modelRoute, body);
                }
            }
            if (!route.Success)
            {
                return (HttpStatusCode.NotFound, new JObject { ["message"] = "No such endpoint." });
            }
            lock (Models)
            {
                var model = Models["models"].Children<JObject>().FirstOrDefault(m =>
                    string.Equals((string)m["projectGuid"], route.Groups[1].Value, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals((string)m["modelGuid"], route.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
                if (model == null)
                {
                    return (HttpStatusCode.NotFound, new JObject { ["code"] = "ModelMissing", ["message"] = "No such model." });
                }
                if ((int?)model["busy"] > 0)
                {
                    model["busy"] = (int)model["busy"] - 1;
                    return (HttpStatusCode.Conflict, new JObject { ["code"] = "ModelAccessContention", ["message"] = "Another user is accessing the model." });
                }
                switch (route.Groups[3].Value)
                {
                    case "/users":
                        return (HttpStatusCode.OK, new JObject { ["users"] = model["users"] });
                    case "/relinquish":
                        return Relinquish(model, body.GetValue("users", StringComparison.OrdinalIgnoreCase).Values<int>().ToArray());
                    default:
                        if (model["etag"] != null)
                        {
                            m_headers["ETag"] = (string)model["etag"];
                            if (request.Headers["If-None-Match"] == (string)model["etag"])
                            {
                                return (HttpStatusCode.NotModified, new JObject());
                            }
                        }
                        var token = (string)body.GetValue("continuationToken", StringComparison.OrdinalIgnoreCase);
                        var page = Permissions(model, token);
                        if (token == null)
                        {
                            page["latestVersionForAeSnapshots"] = model["version"] ?? 0;
                            page["activeElementSnapshotInfos"] = new JArray((model["aeSnapshots"] ?? new JArray()).Select(s => new JObject
                            {
                                ["resourceInfo"] = new JObject { ["resourceFileName"] = s["fileName"], ["latestEpisodeGuid"] = s["episodeGuid"] },
                                ["signedUri"] = new Uri(request.Url, $"/snapshots/{model["projectGuid"]}/{model["modelGuid"]}/{Uri.EscapeDataString((string)s["fileName"])}").AbsoluteUri,
                            }));
                        }
                        return (HttpStatusCode.OK, page);
                }
            }
        }

        private JObject Find(string project, string model) => Models["models"].Children<JObject>().FirstOrDefault(m =>
            string.Equals((string)m["projectGuid"], project, StringComparison.OrdinalIgnoreCase) &&
            string.Equals((string)m["modelGuid"], model, StringComparison.OrdinalIgnoreCase));

        private (HttpStatusCode, JObject) ModelRoute(Match route, JObject body)
        {
            var model = Models["models"].Children<JObject>().FirstOrDefault(m =>
                string.Equals((string)m["projectGuid"], route.Groups[1].Value, StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)m["modelGuid"], route.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            if (model == null)
            {
                return (HttpStatusCode.NotFound, new JObject { ["code"] = "ModelMissing", ["message"] = "No such model." });
            }
            var path = route.Groups[3].Value;
            if (path.StartsWith("/data/versions/"))
            {
                // The model's stored parts as they stood at that timeline version, to be read.
                var target = int.Parse(path.Substring("/data/versions/".Length));
                var episode = Guid.NewGuid();
                return (HttpStatusCode.OK, new JObject
                {
                    ["dataAccessToken"] = new JObject { ["accessGuid"] = Guid.NewGuid(), ["modelCreationEpisode"] = episode },
                    ["dataResources"] = new JObject
                    {
                        [target.ToString()] = new JObject
                        {
                            ["timelineVersion"] = target, ["episodeGuid"] = episode,
                            ["resources"] = new JArray((model["resources"] ?? new JArray()).Where(r => (int)r["revision"] <= target).Select(r => new JObject
                            {
                                ["type"] = r["type"], ["number"] = r["number"], ["revision"] = r["revision"], ["fileName"] = r["fileName"],
                                ["size"] = r["content"]?.ToString(Newtonsoft.Json.Formatting.None).Length ?? 0,
                            })),
                        },
                    },
                });
            }
            if (path == "/states")
            {
                // Out of date while the caller's local version is behind the model's; the sync queue as the model says.
                var local = (int?)body.GetValue("localModelVersion", StringComparison.OrdinalIgnoreCase) ?? 0;
                return (HttpStatusCode.OK, new JObject
                {
                    ["dataState"] = local < ((int?)model["version"] ?? 0) ? 1 : 0,
                    ["runtimeState"] = (bool?)model["syncQueue"] == true ? 1 : 0,
                });
            }
            if (path.Length == 0)
            {
                return (HttpStatusCode.OK, new JObject
                {
                    ["model"] = new JObject
                    {
                        ["id"] = model["modelGuid"], ["name"] = model["name"],
                        ["lastTimeModified"] = model["lastTimeModified"], ["lastUserEdited"] = model["lastUserEdited"],
                    },
                });
            }
            if (path == "/publish")
            {
                var job = Guid.NewGuid().ToString();
                model["publishJob"] = new JObject { ["jobId"] = job, ["polls"] = (int?)model["publishPolls"] ?? 0 };
                m_headers["x-ads-publishing-poll-frequency"] = ((int?)model["pollFrequency"] ?? 45).ToString();
                return (HttpStatusCode.OK, PollJob(model, job));
            }
            if (path.StartsWith("/publish/jobs/"))
            {
                var job = path.Substring("/publish/jobs/".Length);
                return (string)model["publishJob"]?["jobId"] == job
                    ? (HttpStatusCode.OK, PollJob(model, job))
                    : (HttpStatusCode.NotFound, new JObject { ["message"] = "No such publish job." });
            }
            var version = int.Parse(path.Split('/')[2]);
            var published = (int?)model["publishedVersion"] ?? 0;
            if (published == 0 || version > published)
            {
                return (HttpStatusCode.NotFound, new JObject { ["message"] = "The version is not published." });
            }
            return (HttpStatusCode.OK, new JObject
            {
                ["status"] = "Completed", ["version"] = version < 0 ? published : version, ["publishedDate"] = model["publishedDate"],
            });
        }

        /// <summary>A job in progress counts one poll down; once none is left the latest version is published.</summary>
        private static JObject PollJob(JObject model, string job)
        {
            var state = (JObject)model["publishJob"];
            var polls = (int)state["polls"];
            state["polls"] = polls - 1;
            if (polls > 0)
            {
                return new JObject { ["jobId"] = job, ["status"] = "Processing" };
            }
            model["publishedVersion"] = model["version"];
            model["publishedDate"] = DateTime.UtcNow;
            return new JObject { ["jobId"] = job, ["status"] = "Completed", ["version"] = model["version"], ["publishedDate"] = model["publishedDate"] };
        }

        private static (HttpStatusCode, JObject) Relinquish(JObject model, int[] users)
        {
            foreach (var list in new[] { "users", "ownedElements", "ownedWorksets" })
            {
                foreach (var entry in model[list].Children<JObject>().Where(e => users.Contains((int)e["userId"])).ToList())
                {
                    entry.Remove();
                }
            }
            return (HttpStatusCode.OK, new JObject());
        }

        /// <summary>One page of the owned elements; the worksets, editing requests and users come with the first.</summary>
        private JObject Permissions(JObject model, string continuationToken)
        {
            var start = continuationToken == null ? 0 : int.Parse(continuationToken);
            var elements = model["ownedElements"].Children().ToList();
            var first = start == 0;
            return new JObject
            {
                ["ownership"] = new JObject
                {
                    ["ownedElements"] = new JArray(elements.Skip(start).Take(PageSize)),
                    ["ownedWorksets"] = first ? model["ownedWorksets"] : new JArray(),
                },
                ["editingRequests"] = first ? model["editingRequests"] ?? new JArray() : new JArray(),
                ["users"] = first ? model["users"] : new JArray(),
                ["continuationToken"] = start + PageSize < elements.Count ? (start + PageSize).ToString() : null,
            };
        }

        /// <summary>
        /// One call of the model service: the model is the one the session token names. A model held in a single-user session by
        /// another client can't be begun again (access denied); ending it takes the client that began it.
        /// </summary>
        private (HttpStatusCode, JObject) ModelServiceCall(string operation, JArray arguments, Uri address)
        {
            var token = (JObject)(arguments[0]["SessionToken"] ?? arguments[0]);
            var model = Find((string)token["ProjectGUID"], (string)token["ModelIdentity"]?["IdentityGUID"]?["GUID"]);
            JObject Fault(string fault, string message) => new JObject { ["fault"] = fault, ["message"] = message };
            if (operation == "ModelExistsAsync")
            {
                return (HttpStatusCode.OK, new JObject { ["result"] = model != null });
            }
            if (operation == "CreateModelAsync" || operation == "CreateModelWithProperties")
            {
                // A new model of the token's project and identity, at version 0; single-user when its properties say so.
                if (model != null)
                {
                    return (HttpStatusCode.InternalServerError, Fault("ModelAlreadyExistsFault", "The model exists already."));
                }
                ((JArray)Models["models"]).Add(new JObject
                {
                    ["projectGuid"] = token["ProjectGUID"], ["modelGuid"] = token["ModelIdentity"]["IdentityGUID"]["GUID"], ["version"] = 0,
                    ["singleUser"] = arguments.Count > 5 && (int)arguments[5] == (int)Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelProperties.SingleUser,
                    ["users"] = new JArray(), ["ownedElements"] = new JArray(), ["ownedWorksets"] = new JArray(),
                });
                return (HttpStatusCode.OK, new JObject { ["result"] = token["ModelIdentity"] });
            }
            if (model == null)
            {
                return (HttpStatusCode.InternalServerError, Fault("ModelMissingFault", "No such model."));
            }
            if ((int?)model["busy"] > 0)
            {
                model["busy"] = (int)model["busy"] - 1;
                return (HttpStatusCode.InternalServerError, Fault("ModelAccessContentionFault", "Another user is accessing the model."));
            }
            var session = model["singleUserSession"] as JObject;
            var owner = (string)session?["owner"];
            switch (operation)
            {
                case "CheckSingleUserModelSessionOwnerAsync":
                    return (HttpStatusCode.OK, new JObject { ["result"] = owner ?? "NoOne" });
                case "BeginSingleUserModelSessionAsync":
                    if (session != null && (string)session["client"] != (string)arguments[1])
                    {
                        return (HttpStatusCode.InternalServerError, Fault("ModelAccessDeniedFault", $"The model is open in a single-user session of {owner}."));
                    }
                    model["singleUserSession"] = new JObject { ["owner"] = token["UserName"], ["client"] = arguments[1] };
                    return (HttpStatusCode.OK, new JObject());
                case "EndSingleUserModelSessionAsync":
                    if (session != null && (string)session["client"] == (string)arguments[1])
                    {
                        model.Remove("singleUserSession");
                    }
                    return (HttpStatusCode.OK, new JObject());
                case "BeginReadDataAsync":
                {
                    // Every stored part newer than the reader's version, under the model's version.
                    var from = (int?)arguments[0]["RequestedVersionFrom"]?["Version"]?["Minor"] ?? -1;
                    var version = (int?)model["version"] ?? 0;
                    var parts = new JArray((model["resources"] ?? new JArray()).Where(r => (int)r["revision"] > from).Select(r => new JObject
                    {
                        ["Key"] = new JObject
                        {
                            ["ResourceId"] = new JObject { ["ResourceType"] = r["type"], ["ResourceNumber"] = r["number"] },
                            ["Revision"] = r["revision"], ["ResourceFileName"] = r["fileName"], ["TimelineVersion"] = r["revision"],
                        },
                        ["Value"] = new JObject { ["ResourceSize"] = ((JObject)r["content"]).ToString(Newtonsoft.Json.Formatting.None).Length },
                    }));
                    var access = Guid.NewGuid();
                    model["readers"] = new JArray((model["readers"] ?? new JArray()).Append(access.ToString()));
                    return (HttpStatusCode.OK, new JObject
                    {
                        ["result"] = new JObject
                        {
                            ["DataAccessToken"] = new JObject { ["AccessGuid"] = new JObject { ["GUID"] = access }, ["CreationDate"] = new JObject { ["GUIDValue"] = new JObject { ["GUID"] = Guid.NewGuid() } } },
                            ["PossibleConflictsExist"] = false,
                            ["ModelDataResourceMap"] = new JArray { new JObject { ["Key"] = new JObject { ["Version"] = new JObject { ["Major"] = 0, ["Minor"] = version } }, ["Value"] = parts } },
                        },
                    });
                }
                case "GetDataURIsListAsync":
                case "GetDataURIAsync":
                {
                    Uri Signed(JToken info) => new Uri(address, $"/data/{model["projectGuid"]}/{model["modelGuid"]}/{Uri.EscapeDataString((string)info["ResourceFileName"])}");
                    if (operation == "GetDataURIAsync")
                    {
                        return (HttpStatusCode.OK, new JObject { ["result"] = Signed(arguments[2]).AbsoluteUri });
                    }
                    var types = Enum.GetNames(typeof(Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.ModelDataResourceType));
                    return (HttpStatusCode.OK, new JObject
                    {
                        ["result"] = new JObject(((JArray)arguments[2]).Select(info => new JProperty(
                            $"{info["Revision"]}|{info["ResourceId"]["ResourceNumber"]}|{types[(int)info["ResourceId"]["ResourceType"]]}", Signed(info).AbsoluteUri))),
                    });
                }
                case "EndReadDataAsync":
                    // The reader is done: its access ends, and its local copy is known to the model.
                    model["readers"] = new JArray((model["readers"] ?? new JArray()).Where(r => (string)r != (string)arguments[1]["AccessGuid"]["GUID"]));
                    model["clients"] = new JArray((model["clients"] ?? new JArray()).Append(arguments[2]).Distinct());
                    return (HttpStatusCode.OK, new JObject());
                case "BeginSaveAsync":
                case "BeginWriteDataAsync":
                    // One writer at a time, and only from a local copy at the model's version.
                    if (model["writer"] != null)
                    {
                        return (HttpStatusCode.InternalServerError, Fault("ModelAccessContentionFault", "Another user is writing to the model."));
                    }
                    if (operation == "BeginWriteDataAsync" && ((int?)arguments[1]?["Version"]?["Minor"] ?? 0) < ((int?)model["version"] ?? 0))
                    {
                        return (HttpStatusCode.InternalServerError, Fault("ModelHasNewVersionFault", "The model has a newer version: synchronize first."));
                    }
                    var writer = Guid.NewGuid();
                    model["writer"] = writer;
                    var writeAccess = new JObject { ["AccessGuid"] = new JObject { ["GUID"] = writer }, ["CreationDate"] = new JObject { ["GUIDValue"] = new JObject { ["GUID"] = Guid.NewGuid() } } };
                    return (HttpStatusCode.OK, new JObject { ["result"] = operation == "BeginSaveAsync" ? new JObject { ["DataAccessToken"] = writeAccess } : writeAccess });
                case "CommitWriteAsync":
                case "CommitWriteDataAsync":
                case "AbortWriteDataAsync":
                {
                    var request = (JObject)arguments[0];
                    if ((string)model["writer"] != (string)request["DataAccessToken"]?["AccessGuid"]?["GUID"])
                    {
                        return (HttpStatusCode.InternalServerError, Fault("ModelDataAccessTokenInvalidFault", "The write was not begun with this token."));
                    }
                    model.Remove("writer");
                    if (operation == "AbortWriteDataAsync")
                    {
                        return (HttpStatusCode.OK, new JObject());
                    }
                    // The new version and the parts written with it; a part of the same kind and number takes the old one's place.
                    var version = (int)request["LocalNewModelVersion"]["Version"]["Minor"];
                    model["version"] = version;
                    var resources = (JArray)(model["resources"] ?? (model["resources"] = new JArray()));
                    foreach (var written in (JArray)request["Resources"] ?? new JArray())
                    {
                        resources.Where(r => (int)r["type"] == (int)written["Id"]["ResourceType"] && (int)r["number"] == (int)written["Id"]["ResourceNumber"]).ToList().ForEach(r => r.Remove());
                        // Its content is what was uploaded under its object's name, when it was.
                        var uploaded = ((JObject)Models["uploads"])?.Properties().FirstOrDefault(u => u.Name.EndsWith($"/{model["modelGuid"]}/{written["ResourceObject"]}"));
                        resources.Add(new JObject
                        {
                            ["type"] = written["Id"]["ResourceType"], ["number"] = written["Id"]["ResourceNumber"], ["revision"] = version, ["fileName"] = written["Name"],
                            ["content"] = uploaded == null ? null : JObject.Parse((string)uploaded.Value),
                        });
                    }
                    return (HttpStatusCode.OK, new JObject { ["result"] = new JObject { ["ModelIdentity"] = new JObject { ["IdentityGUID"] = new JObject { ["GUID"] = model["modelGuid"] } } } });
                }
                case "CommitSaveAsync":
                {
                    // The saved model's version, and the files uploaded for it.
                    var request = (JObject)arguments[0];
                    if ((string)model["writer"] != (string)request["DataAccessToken"]?["AccessGuid"]?["GUID"])
                    {
                        return (HttpStatusCode.InternalServerError, Fault("ModelDataAccessTokenInvalidFault", "The save was not begun with this token."));
                    }
                    model.Remove("writer");
                    model["version"] = request["TargetVersion"]["Minor"];
                    var prefix = $"{model["projectGuid"]}/{model["modelGuid"]}/saves/";
                    model["savedFiles"] = new JObject(((JObject)Models["uploads"] ?? new JObject()).Properties()
                        .Where(u => u.Name.Contains(prefix)).Select(u => new JProperty(u.Name.Substring(u.Name.IndexOf(prefix) + prefix.Length), u.Value)));
                    return (HttpStatusCode.OK, new JObject { ["result"] = new JObject { ["ModelIdentity"] = new JObject { ["IdentityGUID"] = new JObject { ["GUID"] = model["modelGuid"] } } } });
                }
                case "GetDataWritingCredentialsAsync":
                case "GetWriteDataCredentialsAsync":
                {
                    // Temporary storage credentials for the model's folder of uploads, for an hour.
                    var key = "ASIA" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
                    Models["credentials"] = new JArray((Models["credentials"] ?? new JArray()).Append(key));
                    return (HttpStatusCode.OK, new JObject
                    {
                        ["result"] = new JObject
                        {
                            ["Path"] = operation == "GetDataWritingCredentialsAsync" ? $"{model["projectGuid"]}/{model["modelGuid"]}/saves/{arguments[3]}" : $"{model["projectGuid"]}/{model["modelGuid"]}/{{0}}", ["AccessKey"] = key, ["SecretAccessKey"] = Guid.NewGuid().ToString("N"),
                            ["SessionToken"] = Guid.NewGuid().ToString("N"), ["Expiration"] = DateTime.UtcNow.AddHours(1),
                        },
                    });
                }
                case "StartSyncWithCentralAsync":
                    // The local copy at this version is synchronizing with the model.
                    model["syncing"] = arguments[1]?["HistoryCheckInfo"]?["ClientModelGuid"]?["GUID"];
                    return (HttpStatusCode.OK, new JObject());
                case "ModelDataFormatVersionAsync":
                    return (HttpStatusCode.OK, new JObject { ["result"] = (int?)model["dataFormat"] ?? (int)Autodesk.Revit.RS.Common.ClientServer.DataContract.Model.DataFormatVersion.DataFormat2017 });
                case "IsUpToDateAsync":
                    return (HttpStatusCode.OK, new JObject { ["result"] = ((int?)arguments[1]?["Version"]?["Minor"] ?? 0) >= ((int?)model["version"] ?? 0) });
                case "InvalidateSingleUserModelSessionAsync":
                    model.Remove("singleUserSession");
                    return (HttpStatusCode.OK, new JObject { ["result"] = owner ?? string.Empty });
                default:
                    return (HttpStatusCode.NotImplemented, new JObject { ["message"] = $"The model service stand-in does not serve {operation}." });
            }
        }

        public void Dispose() => m_listener.Close();
    }
}
