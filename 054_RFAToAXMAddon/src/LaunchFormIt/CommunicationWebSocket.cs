/*
 * Keeps a client WebSocket link between a Revit document and a running FormIt process. Start
 * launches a dedicated thread that waits for FormIt to publish its port in a temp file, connects
 * to localhost on that port, then runs a send loop on the thread pool while the thread itself runs
 * the receive loop. Revit-side callers write the document name, location and camera into fields
 * under m_dataLock and set dirty flags, and the send loop turns each flagged value into a JSON
 * text message. Incoming text goes to EventManager.HandleMessage with the UI dispatcher. When the
 * receive loop returns, the socket is aborted and the command is asked, through the dispatcher, to
 * drop this instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;
using System.Net.WebSockets;
using System.Windows.Forms;

using System.Windows.Threading;
using Autodesk.Revit.UI;
using Newtonsoft.Json;

using RFAToAXMAddon;

namespace LaunchFormIt
{
    public class CommunicationWebSocket
    {
        /// <summary>
        /// Queues the current document title right away, so FormIt gets a name as soon as the send
        /// loop starts; docUI must not be null.
        /// </summary>
        public CommunicationWebSocket(UIDocument docUI, Dispatcher currentDispatcher)
        {
            DocUI = docUI;
            MainDispatcher = currentDispatcher;
            OnDocumentNameChanged(docUI.Document.Title);
        }

        /// <summary>
        /// Finalizer cancels the shared token so a socket thread still blocked in connect, receive
        /// or send is released.
        /// </summary>
        ~CommunicationWebSocket()
        {
            Stop();
        }

        public string AXMPath { get; set; } = null;
        public UIDocument DocUI { get; set; } = null;     
        public Dispatcher MainDispatcher { get; set; }


        /// <summary>
        /// Setting Stopped first makes both loops exit at their next status check. The cancel then
        /// turns any pending ConnectAsync, ReceiveAsync or SendAsync into an
        /// OperationCanceledException, which the loops treat as a normal stop.
        /// </summary>
        public void Stop()
        {
            m_running = RunStatus.Stopped;
            m_cts.Cancel();
        }

        /// <summary>
        /// Copies the name under the lock and flags it. The send loop builds
        /// MessageDocumentNameChanged on its next pass, so rapid renames collapse into the latest
        /// one. A null name throws at ToCharArray.
        /// </summary>
        public void OnDocumentNameChanged(string name)
        {
            lock (m_dataLock)
            {
                m_documentName = new string(name.ToCharArray());
                m_documentNameDirty = true;
            }
        }

        /// <summary>
        /// A null place name is stored as an empty string. All three values and the flag change
        /// together under the lock, so the sender never pairs a new name with old coordinates.
        /// </summary>
        public void UpdateLocation(string placeName, double latitude, double longitude)
        {
            lock (m_dataLock)
            {
                m_placeName = null == placeName ? string.Empty : new string(placeName.ToCharArray());
                m_latitude = latitude;
                m_longitude = longitude;
                m_locationDirty = true;
            }
        }

        /// <summary>
        /// Returns at once unless force is set or camera sync is on. A forced call with sync off
        /// skips the perspective handling below, but it still queues the camera message.
        /// </summary>
        public void UpdateViewOrientation3D(Autodesk.Revit.DB.ViewOrientation3D v3d, bool force = false)
        {
            var em = EventManager.Instance;
            if (!force && !em.m_enableCameraSync)
            {
                // do not update camera from revit.
                return;
            }

            var view = DocUI.ActiveGraphicalView as Autodesk.Revit.DB.View3D;

            if (em.m_enableCameraSync)
            {
                // Runs only when the active 3D view has flipped between perspective and
                // orthographic since the last call. It zooms that view's open UI view to fit, then
                // applies the given orientation. m_prevIsPerspective starts false, so the first
                // perspective view always triggers this.
                if (view != null && view.IsPerspective != m_prevIsPerspective)
                {
                    m_prevIsPerspective = view.IsPerspective;
                    var uiViews = DocUI.GetOpenUIViews();
                    foreach (var uiView in uiViews)
                    {
                        if (uiView.ViewId.Equals(view.Id))
                        {
                            uiView.ZoomToFit();
                            break;
                        }
                    }
                    view.SetOrientation(v3d);
                }
            }

            var msgCameraChanged = new MessageCameraChanged(
                new Point3D(
                    v3d.EyePosition.X,
                    v3d.EyePosition.Y,
                    v3d.EyePosition.Z),
                new Vector3D(
                    v3d.ForwardDirection.X,
                    v3d.ForwardDirection.Y,
                    v3d.ForwardDirection.Z),
                new Vector3D(
                    v3d.UpDirection.X,
                    v3d.UpDirection.Y,
                    v3d.UpDirection.Z));

            var str = JsonConvert.SerializeObject(msgCameraChanged);
            // Identical camera states serialize to identical JSON, so a repeated eye/forward/up
            // triple queues nothing. m_prevCameraChangedStr is read and written outside the lock;
            // only the handoff to m_cameraChangedStr is guarded.
            if (str != m_prevCameraChangedStr)
            {
                m_prevCameraChangedStr = str;
                lock (m_dataLock)
                {
                    m_cameraChangedStr = str;
                    m_messageCameraDirty = true;
                }
            }
        }

        /// <summary>
        /// Status becomes Starting before the thread exists, so GetFormItProcessId already reports
        /// the process while the port wait below runs.
        /// </summary>
        public void Start(int processID)
        {
            try
            {
                var em = EventManager.Instance;

                // only start the communication once.
                m_running = RunStatus.Starting;                

                // Instantiate the communications thread.
                var socketThreadCompleted = new Action(() =>
                {
                    LaunchFormItCommand.RemoveCommunicationWebSocket(this);
                });

                // Connecting happens off the Revit thread because the port lookup can block for
                // minutes and the connect waits on the network.
                m_socketThread = new Thread(() =>
                {
                    try
                    {
                        // get the port from FormIt named pipe
                        m_formItProcessId = processID;
                        // Blocks up to ten minutes polling for the port file; see getFormItPort.
                        var portNumber = getFormItPort(processID);
                        // Zero means no port file appeared or FormIt wrote 0. Either way the
                        // instance stops and is removed on the UI thread without connecting.
                        if (portNumber is 0)
                        {
                            m_running = RunStatus.Stopped;
                            MainDispatcher.BeginInvoke(socketThreadCompleted);
                            return;
                        }

                        // Connect to the communications server.
                        string address = "ws://localhost:" + portNumber.ToString();
                        // Waiting with the token means Stop during the connect throws
                        // OperationCanceledException, which the catch below logs as a failed
                        // start.
                        m_socket.ConnectAsync(new Uri(address), m_cts.Token).Wait(m_cts.Token);
                    }
                    catch (Exception exc)
                    {
                        DocUI.Application.Application.WriteJournalComment("LaunchFormIt unexpected exception when starting the WebSocket server: " +
                            exc.TargetSite.Name + ": " + exc.Message, true);
                        m_running = RunStatus.Stopped;
                        return;
                    }

                    m_running = RunStatus.Running;
                    // The send loop is not awaited. It ends by itself when m_running leaves
                    // Running or a send fails.
                    var sendTask = Task.Run(async () =>
                    {
                        await SendMessages();
                    });


                    var recvTask = ReceiveMessages();
                    // The thread stays here until the receive loop exits, whether from a close
                    // frame, an error, cancellation or HandleMessage returning false.
                    recvTask.Wait();

                    // Gracefully finish thread.
                    m_socket.Abort();
                    MainDispatcher.BeginInvoke(socketThreadCompleted);
                });

                m_socketThread.Start();
            }
            catch (Exception exc)
            {
                DocUI.Application.Application.WriteJournalComment("LaunchFormIt unexpected exception when executing the WebSocket thread: " +
                    exc.TargetSite.Name + ": " + exc.Message, true);
                m_running = RunStatus.Stopped;
            }
        }

        /// <summary>
        /// Reassembles each message from receives of up to 4096 bytes into a memory stream until
        /// EndOfMessage. For example, a 10,000-byte text message needs at least three reads (4096 +
        /// 4096 + 1808).
        /// </summary>
        private async Task ReceiveMessages()
        {
            var em = EventManager.Instance;

            while (m_running == RunStatus.Running)
            {
                var bytes = new ArraySegment<byte>(new byte[4096]);

                WebSocketReceiveResult result = null;
                string str = null;
                var memoryStream = new MemoryStream();
                do
                {
                    try
                    {
                        result = await m_socket.ReceiveAsync(bytes, m_cts.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation comes from Stop; the break leaves only the inner loop, and
                        // the status check after it ends the outer one.
                        m_running = RunStatus.Stopped;
                        break;
                    }
                    catch (Exception exc)
                    {
                        DocUI.Application.Application.WriteJournalComment(
                            "LaunchFormIt unexpected exception when receiving WebSocket messages: " +
                            exc.TargetSite.Name + ": " + exc.Message, true);
                        m_running = RunStatus.Stopped;
                        break;
                    }

                    // A close frame from FormIt ends the loop without passing anything to
                    // HandleMessage.
                    if (result is not null && result.MessageType == WebSocketMessageType.Close)
                    {
                        m_running = RunStatus.Stopped;
                        break;
                    }

                    memoryStream.Write(bytes.Array, bytes.Offset, result.Count);
                }
                while (!result.EndOfMessage);

                // ok to process?
                if (m_running is not RunStatus.Running) break;

                // Rewinds so the reader starts at the first reassembled byte.
                memoryStream.Seek(0, SeekOrigin.Begin);

                // msg type == text?
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    // UTF-8 decoding matches the sender. Binary messages skip this block and reach
                    // HandleMessage with str still null.
                    using (var reader = new StreamReader(memoryStream, Encoding.UTF8))
                    {
                        str = reader.ReadToEnd();
                    }
                }

                memoryStream = null;

                // received a message, go back to Revit and process it.
                if (!em.HandleMessage(DocUI, MainDispatcher, str, this))
                {
                    // HandleMessage returning false is the only way a processed message can end
                    // the connection.
                    m_running = RunStatus.Stopped;
                    break;
                }
                else
                {
                    // Clearing these makes the next pass start fresh; a new 4096-byte buffer is
                    // allocated at the top of the loop.
                    bytes = default;
                    result = null;
                    str = null;
                }
            }
        }

        /// <summary>
        /// Polls three flags in a fixed order: camera, document name, then location. Each flag is
        /// cleared and its payload captured inside the lock, but the network send happens outside
        /// it, so Revit-side updaters never wait on I/O. An update arriving mid-send sets its flag
        /// again and goes out on a later pass.
        /// </summary>
        private async Task SendMessages()
        {
            while (m_running == RunStatus.Running)
            {
                try
                {
                    // The flag is read without the lock. A stale read only delays the message by
                    // one pass, because the payload itself is taken under the lock.
                    if (m_messageCameraDirty)
                    {
                        byte[] messageBytes;
                        lock (m_dataLock)
                        {
                            m_messageCameraDirty = false;
                            messageBytes = Encoding.UTF8.GetBytes(m_cameraChangedStr);
                        }
                        // endOfMessage is true, so each JSON object goes out as one complete
                        // WebSocket message.
                        await m_socket.SendAsync(new ArraySegment<byte>(messageBytes, 0, messageBytes.Length), WebSocketMessageType.Text, true, m_cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Any failed send stops the whole loop; messages still flagged are not sent.
                    m_running = RunStatus.Stopped;
                    break;
                }
                catch (Exception exc)
                {
                    DocUI.Application.Application.WriteJournalComment(
                        "LaunchFormIt unexpected exception when sending WebSocket messages: " +
                        exc.TargetSite.Name + ": " + exc.Message, true);
                    m_running = RunStatus.Stopped;
                    break;
                }

                try
                {
                    if (m_documentNameDirty)
                    {
                        byte[] messageBytes;
                        lock (m_dataLock)
                        {
                            m_documentNameDirty = false;
                            var msgDocNameChange = new MessageDocumentNameChanged(m_documentName);
                            var str = JsonConvert.SerializeObject(msgDocNameChange);
                            messageBytes = Encoding.UTF8.GetBytes(str);
                        }
                        await m_socket.SendAsync(new ArraySegment<byte>(messageBytes, 0, messageBytes.Length), WebSocketMessageType.Text, true, m_cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    m_running = RunStatus.Stopped;
                    break;
                }
                catch (Exception exc)
                {
                    DocUI.Application.Application.WriteJournalComment(
                        "LaunchFormIt unexpected exception when sending WebSocket messages: " +
                        exc.TargetSite.Name + ": " + exc.Message, true);
                    m_running = RunStatus.Stopped;
                    break;
                }

                try
                {
                    if (m_locationDirty)
                    {
                        byte[] messageBytes;
                        lock (m_dataLock)
                        {
                            m_locationDirty = false;
                            var msgLocation = new MessageSetLocation(m_placeName, m_latitude, m_longitude);
                            var str = JsonConvert.SerializeObject(msgLocation);
                            messageBytes = Encoding.UTF8.GetBytes(str);
                        }
                        await m_socket.SendAsync(new ArraySegment<byte>(messageBytes, 0, messageBytes.Length), WebSocketMessageType.Text, true, m_cts.Token);
                    }
                }
                catch (OperationCanceledException)
                {
                    m_running = RunStatus.Stopped;
                    break;
                }
                catch (Exception exc)
                {
                    DocUI.Application.Application.WriteJournalComment(
                        "LaunchFormIt unexpected exception when sending WebSocket messages: " +
                        exc.TargetSite.Name + ": " + exc.Message, true);
                    m_running = RunStatus.Stopped;
                    break;
                }
            }
        }

        /// <summary>
        /// Waits for FormIt to write its port to FormIt_&lt;pid&gt;.port in the temp folder. It
        /// polls every 100 ms up to 6000 times, which is 600 s or ten minutes, and returns 0 if the
        /// file never appears.
        /// </summary>
        private int getFormItPort(int processID)
        {
            string pipePath = Path.GetTempPath() + @"\FormIt_" + processID.ToString() + ".port";
            bool pipeFileExists = false;

            // file should exist within 10 min.
            for (int i = 0; i < 6000; i++)
            {
                if (File.Exists(pipePath))
                {
                    pipeFileExists = true;
                    break;
                }
                Thread.Sleep(100);
            }

            if (!pipeFileExists)
            {
                return 0;
            }

            // Reading can race FormIt's write, so up to ten attempts are made 100 ms apart. The
            // filter lets the tenth IOException escape to the caller's catch. A non-numeric file
            // makes int.Parse throw, and that also propagates.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    string fileContents = File.ReadAllText(pipePath);

                    // The file is consumed once read, so a later lookup for the same process id
                    // waits for a fresh file instead of reusing this port.
                    File.Delete(pipePath);

                    int result = int.Parse(fileContents);

                    // A port of 0 gets an error dialog, posted to the UI thread. Returning 0
                    // afterwards makes Start treat it as a failed lookup.
                    if (result == 0)
                    {
                        // this is the error dialog created to handle the
                        // famous pixies package under path
                        // C:\Program Files\Autodesk\FormIt {ReleaseYear}\placements\RevitPluginPixies
                        // which starts the Pixies backend process while creating a dummy local
                        // WebSocket server. This may be triggered during software install/uninstall 
                        MainDispatcher.BeginInvoke(actionTaskDialog, Properties.StringResources.LaunchFormItMsgConnectionErrorTitle, Properties.StringResources.LaunchFormItMsgConnectionErrorInstruction, Properties.StringResources.LaunchFormItMsgConnectionErrorContent);
                    }

                    return result;
                }
                catch (IOException)
                when (i < 9)
                {
                    // IOException may be thrown if the PipeFile hasn't been finished writing to
                    // after about 1s, give up
                    Thread.Sleep(100);
                }
            }


            return 0;
        }

        /// <summary>
        /// Returns the FormIt process id only while starting or running and only if a process with
        /// that id still exists. Otherwise it returns -1.
        /// </summary>
        public int GetFormItProcessId()
        {
            if (m_running is RunStatus.Starting || m_running is RunStatus.Running)
            {
                if (m_formItProcessId != -1)
                {
                    try
                    {
                        // GetProcessById throws ArgumentException when no process has that id; the
                        // empty catch turns that into the -1 below.
                        if (Process.GetProcessById(m_formItProcessId) is not null)
                        {
                            return m_formItProcessId;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }

            return -1;
        }

        #region Private members

        /// <summary>
        /// Shared by the Revit thread, the socket thread and the send task without the lock. Loops
        /// re-read it on every pass.
        /// </summary>
        enum RunStatus
        {
            Stopped,
            Starting,
            Running,
        }

        /// <summary>
        /// One ClientWebSocket per instance. A ClientWebSocket cannot be connected again after it
        /// closes or aborts, so each connection needs a new CommunicationWebSocket.
        /// </summary>
        private ClientWebSocket m_socket = new();
        private Thread m_socketThread;
        /// <summary>
        /// One token for the connect, every receive and every send, so a single Cancel in Stop
        /// unwinds all of them.
        /// </summary>
        private CancellationTokenSource m_cts = new();
        private RunStatus m_running;

        private bool m_messageCameraDirty;
        /// <summary>
        /// Starts true so the first pass of the send loop sends the name set by the constructor.
        /// </summary>
        private bool m_documentNameDirty = true;

        /// <summary>
        /// Holds the latest camera JSON for the sender; it is written and read only under
        /// m_dataLock.
        /// </summary>
        private string m_cameraChangedStr;
        private string m_prevCameraChangedStr;
        private bool m_prevIsPerspective;

        private string m_documentName;

        private bool m_locationDirty;
        private string m_placeName;
        private double m_latitude;
        private double m_longitude;

        /// <summary>
        /// Guards the pending name, location and camera payloads with their dirty flags, so each
        /// message is built from one consistent set of values.
        /// </summary>
        private readonly object m_dataLock = new();

        /// <summary>
        /// Passed to Dispatcher.BeginInvoke with the title, instruction and content strings, so the
        /// dialog is shown on the UI thread, not the socket thread.
        /// </summary>
        private Action<string, string, string> actionTaskDialog = (title, instruction, content) =>
        {
            LaunchFormItCommand.ShowTaskDialog(title, instruction, content, "");
        };

        /// <summary>
        /// The associated process ID for the instance of FormIt
        /// Used to manage and kill FormIt instances
        /// </summary>
        private int m_formItProcessId = -1;

        #endregion
    }
}
