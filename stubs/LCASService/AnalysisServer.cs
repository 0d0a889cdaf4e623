// Stand-in for the cloud load-combination analysis service: an HTTP server on this machine over a folder.
// GET <base>/jobs/ID answers the job jobs/ID.json, DELETE <base>/jobs/ID deletes it and answers it as it was; both need a
// bearer token, else 401. Any other GET answers the file at that path (a job's output names it as its signed URL).
// A missing file answers 404. Each request is printed.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace LCASService
{
    public class AnalysisServer : IDisposable
    {
        private readonly string m_root;
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Serves the folder at the address's scheme, host and port, e.g. http://localhost:48035/.</summary>
        public AnalysisServer(string root, Uri address)
        {
            m_root = Path.GetFullPath(root);
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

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
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Console.WriteLine($"analysis service: {context.Request.HttpMethod} {context.Request.Url.AbsolutePath}");
            var segments = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Trim('/').Split('/');
            var isJob = segments.Length >= 2 && segments[segments.Length - 2] == "jobs";
            var path = Path.GetFullPath(isJob ? Path.Combine(m_root, "jobs", segments[segments.Length - 1] + ".json") : Path.Combine(m_root, string.Join("/", segments)));
            using (var response = context.Response)
            {
                if (isJob && !(context.Request.Headers["Authorization"] ?? string.Empty).StartsWith("Bearer "))
                {
                    response.StatusCode = (int)HttpStatusCode.Unauthorized;
                    return;
                }
                if (!path.StartsWith(m_root) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }
                var body = File.ReadAllBytes(path);
                if (isJob && context.Request.HttpMethod == "DELETE")
                {
                    File.Delete(path);
                }
                response.ContentType = isJob ? "application/json" : "application/octet-stream";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        public void Dispose() => m_listener.Close();
    }
}
