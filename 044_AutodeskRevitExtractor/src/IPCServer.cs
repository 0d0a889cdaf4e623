using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Autodesk.ExtractorUtility;
using log4net;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// The named pipe of one extractor client: the client connects to it and each line either side writes is one
    /// JSON message.
    /// </summary>
    internal class IPCServer : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IPCServer));
        private static readonly object s_receiveLock = new object();
        private readonly NamedPipeServerStream m_pipe;
        private readonly Task m_connected;
        private readonly object m_writeLock = new object();
        private StreamWriter m_writer;

        /// <summary>
        /// Raised on the pipe's reading thread for each message the client sends; the messages of all clients are handled one at a time.
        /// </summary>
        public event EventHandler<string> OnMessageReceived;

        public IPCServer(string pipeName)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // On Unix a pipe is a socket file: it is kept in the run's temporary root, where the clients (whose
                // temporary folders are their own) find it.
                pipeName = Path.Combine(Config.TempRoot, pipeName);
            }
            m_pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            m_connected = Task.Factory.FromAsync(m_pipe.BeginWaitForConnection, m_pipe.EndWaitForConnection, null);
            m_connected.ContinueWith(_ => ReadMessages(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void ReadMessages()
        {
            m_writer = new StreamWriter(m_pipe) { AutoFlush = true };
            var reader = new StreamReader(m_pipe);
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (s_receiveLock)
                    {
                        OnMessageReceived?.Invoke(this, line);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Log.Debug("The client's pipe closed.", e);
            }
        }

        /// <summary>
        /// Sends a message to the client once it is connected; at once or, asAsync, without waiting.
        /// </summary>
        public void SendMessage(string message, bool asAsync)
        {
            var sending = m_connected.ContinueWith(_ =>
            {
                lock (m_writeLock)
                {
                    m_writer?.WriteLine(message);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            if (!asAsync)
            {
                sending.Wait();
            }
        }

        public void Dispose()
        {
            m_pipe.Dispose();
        }
    }
}
