// Stand-in for the cloud configuration service: an HTTP server on this machine that serves the files of a folder,
// each with the SHA-512 checksum header that the configuration client checks. A missing file answers 404.
// It serves the coordination-model parts' cloud look-ups (LightboxCore.ServiceEndpoint) the same way.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace CloudConfigService
{
    public class ConfigServer : IDisposable
    {
        public const string ChecksumHeader = "x-amz-meta-ads-sha512";

        private readonly string m_root;
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Serves the folder at the address's scheme, host and port, e.g. http://localhost:48084/.</summary>
        public ConfigServer(string root, Uri address)
        {
            m_root = Path.GetFullPath(root);
            m_listener.Prefixes.Add(new UriBuilder(address.Scheme, address.Host, address.Port).Uri.AbsoluteUri);
        }

        public int Requests { get; private set; }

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
                Requests++;
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = Path.GetFullPath(Path.Combine(m_root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            if (Directory.Exists(path))
            {
                // A resource that has resources under it keeps its own answer in the folder's index.json.
                path = Path.Combine(path, "index.json");
            }
            using (var response = context.Response)
            {
                if (!path.StartsWith(m_root) || !File.Exists(path))
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    return;
                }
                var body = File.ReadAllBytes(path);
                using (var sha512 = SHA512.Create())
                {
                    response.Headers[ChecksumHeader] = BitConverter.ToString(sha512.ComputeHash(body)).Replace("-", "").ToLowerInvariant();
                }
                response.ContentType = "application/json";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
        }

        public void Dispose() => m_listener.Close();
    }
}
