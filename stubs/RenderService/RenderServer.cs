// Stand-in for the cloud rendering service: an HTTP server on this machine over a folder. It renders nothing (no renderer runs
// here): a job is checked against its scene and reported done or failed.
//   GET  /render/storage?host=s3   names an upload place (PUT /storage/NAME) and the scene's final address (/scenes/NAME)
//   PUT  /storage/NAME             stores the scene file as NAME in the folder
//   POST /render/jobs              takes a job ({"SceneFileUri", "Renderings": [{"RenderCameraName", ...}]}), answers one job a camera
//   GET  /render/jobs/ID           {"count", "renderings": [{"JobInfo": {"JobStatus", "Progress"}}]}: COMPLETED when the uploaded
//                                  scene holds the camera's view, else FAILED; count 0 for an unknown job
// Every call but the upload needs a bearer token, else 401.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace RenderService
{
    public class RenderServer : IDisposable
    {
        private readonly string m_root;
        private readonly Uri m_address;
        private readonly HttpListener m_listener = new HttpListener();
        private readonly ConcurrentDictionary<string, JObject> m_jobs = new ConcurrentDictionary<string, JObject>();

        public RenderServer(string root, Uri address)
        {
            m_root = Directory.CreateDirectory(root).FullName;
            m_address = new UriBuilder(address.Scheme, address.Host, address.Port).Uri;
            m_listener.Prefixes.Add(m_address.AbsoluteUri);
        }

        /// <summary>The jobs taken, by id, as they were submitted.</summary>
        public ConcurrentDictionary<string, JObject> Jobs => m_jobs;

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
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, new JObject { ["error"] = e.Message });
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "PUT" && path.StartsWith("/storage/"))
            {
                using (var file = File.Create(Path.Combine(m_root, Path.GetFileName(path))))
                {
                    request.InputStream.CopyTo(file);
                }
                Reply(context, 200, new JObject());
                return;
            }
            if (!(request.Headers["Authorization"] ?? string.Empty).StartsWith("Bearer ") || request.Headers["Authorization"].Trim() == "Bearer")
            {
                Reply(context, 401, new JObject { ["error"] = "unauthorized" });
                return;
            }
            if (request.HttpMethod == "GET" && path == "/render/storage")
            {
                var name = Guid.NewGuid().ToString("N") + ".spd";
                Reply(context, 200, new JObject { ["uploadSPDUrl"] = new Uri(m_address, "storage/" + name), ["finalSPDUrl"] = new Uri(m_address, "scenes/" + name) });
            }
            else if (request.HttpMethod == "POST" && path == "/render/jobs")
            {
                JObject job;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    job = JObject.Parse(reader.ReadToEnd());
                }
                var answer = new JArray();
                foreach (JObject rendering in job["Renderings"] ?? new JArray())
                {
                    var id = Guid.NewGuid().ToString("N");
                    m_jobs[id] = new JObject { ["SceneFileUri"] = job["SceneFileUri"], ["Rendering"] = rendering };
                    answer.Add(new JObject { ["JobId"] = id, ["RenderCameraName"] = rendering["RenderCameraName"] });
                }
                Reply(context, 200, answer);
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/render/jobs/"))
            {
                if (!m_jobs.TryGetValue(path.Substring("/render/jobs/".Length), out var job))
                {
                    Reply(context, 200, new JObject { ["count"] = 0 });
                    return;
                }
                var done = SceneHolds((string)job["SceneFileUri"], (string)job["Rendering"]["RenderCameraName"]);
                var info = new JObject { ["JobStatus"] = done ? "COMPLETED" : "FAILED", ["Progress"] = done ? 100 : 0 };
                Reply(context, 200, new JObject { ["count"] = 1, ["renderings"] = new JArray(new JObject { ["JobInfo"] = info }) });
            }
            else
            {
                Reply(context, 404, new JObject { ["error"] = "not found" });
            }
        }

        /// <summary>Whether the uploaded scene at the address names the view among its views.</summary>
        private bool SceneHolds(string sceneUri, string viewName)
        {
            var file = sceneUri == null ? null : Path.Combine(m_root, Path.GetFileName(new Uri(sceneUri).AbsolutePath));
            return file != null && File.Exists(file)
                && (JObject.Parse(File.ReadAllText(file))["views"] ?? new JArray()).Any(v => (string)v["name"] == viewName);
        }

        private static void Reply(HttpListenerContext context, int status, JToken body)
        {
            var bytes = Encoding.UTF8.GetBytes(body.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
