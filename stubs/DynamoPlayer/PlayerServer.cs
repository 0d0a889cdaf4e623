// Stand-in for the script player's library: the server that the player program calls on this machine (HTTP, JSON):
// POST /graph/run runs a graph (a RunGraph) and answers its GraphResult.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace DynamoPlayer
{
    public class PlayerServer
    {
        /// <summary>Who started the server: the host application, or the player program.</summary>
        public enum Owner { Revit, Player }

        private static readonly List<PlayerServer> s_stored = new List<PlayerServer>();
        private readonly DynamoController m_controller;
        private readonly IDynamoPlayerLogger m_logger;
        private HttpListener m_listener;

        public PlayerServer(PlayerHostDynamo host, IDynamoPlayerLogger<PlayerServer> logger, DynamoController controller)
        {
            PlayerHost = host;
            m_logger = logger;
            m_controller = controller;
        }

        public PlayerHostDynamo PlayerHost { get; }
        public Owner StartedBy { get; private set; }

        /// <summary>How long a run may wait for the host before the server answers that it failed.</summary>
        public static TimeSpan RunTimeout { get; set; } = TimeSpan.FromMinutes(2);

        /// <summary>Starts serving on a free port of this machine; returns the port.</summary>
        public int Start(Owner startedBy)
        {
            StartedBy = startedBy;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_listener = new HttpListener();
            m_listener.Prefixes.Add($"http://localhost:{port}/");
            m_listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "player server" }.Start();
            return port;
        }

        public void Stop()
        {
            try
            {
                m_listener?.Stop();
            }
            catch (ObjectDisposedException)
            {
            }
            m_listener = null;
        }

        /// <summary>Stand-in plumbing: the servers kept for the session.</summary>
        public static IReadOnlyList<PlayerServer> Stored
        {
            get { lock (s_stored) return s_stored.ToArray(); }
        }

        /// <summary>Keeps the server for the session.</summary>
        public static void Store(PlayerServer server)
        {
            lock (s_stored) s_stored.Add(server);
        }

        /// <summary>Stops a kept server.</summary>
        public static void Dismiss(PlayerServer server)
        {
            lock (s_stored) s_stored.Remove(server);
            server?.Stop();
        }

        private void Serve()
        {
            var listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Answer(context)) { IsBackground = true }.Start();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            object answer;
            var status = 200;
            try
            {
                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (context.Request.HttpMethod == "POST" && path == "/graph/run")
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                    var run = m_controller.PostGraphRun(JsonConvert.DeserializeObject<RunGraph>(body));
                    answer = run.Wait(RunTimeout) ? run.Result
                        : new GraphResult { Status = "failed", Info = new GraphInfo { Issues = new List<NodeIssue> { new NodeIssue { Message = "the host did not run the graph in time" } } } };
                }
                else
                {
                    status = 404;
                    answer = new { error = $"no {context.Request.HttpMethod} {path}" };
                }
            }
            catch (Exception e)
            {
                m_logger?.LogError(e, "request failed");
                status = 400;
                answer = new { error = e.GetBaseException().Message };
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
