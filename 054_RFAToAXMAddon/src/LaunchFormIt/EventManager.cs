/*
 * Parses each JSON message from the linked program and says whether the link stays open. One
 * shared instance keeps the camera-sync flag from one message to the next. Camera work is not done
 * at once: it is queued with BeginInvoke on the host's dispatcher, and SetCamera opens its own
 * transaction there. Unknown message types and empty messages keep the link open.
 */
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json.Linq;

namespace LaunchFormIt
{
    /// <summary>
    /// Acts on the messages the conceptual-design program sends: camera sync on or off, its camera for the host's 3D
    /// view, and closing the link. Host model changes run on the host's thread, through its dispatcher.
    /// </summary>
    public class EventManager
    {
        public static EventManager Instance { get; } = new EventManager();

        /// <summary>
        /// Set only by EnableCameraSync messages; while it is false, CameraChanged messages are
        /// dropped.
        /// </summary>
        public bool m_enableCameraSync;

        /// <summary>False when the link should close.</summary>
        public bool HandleMessage(UIDocument docUI, Dispatcher dispatcher, string message, CommunicationWebSocket socket)
        {
            // An empty or null message is skipped. Anything else must be valid JSON, since
            // JObject.Parse throws otherwise.
            if (string.IsNullOrEmpty(message))
            {
                return true;
            }
            JObject json = JObject.Parse(message);
            switch ((string)json["Type"])
            {
                case "Close":
                    return false;
                case "EnableCameraSync":
                    m_enableCameraSync = (bool)json["Enable"];
                    // Turning sync on first sends the host's current 3D camera back, so both sides
                    // start from one view. Nothing is sent when the active view is not 3D.
                    if (m_enableCameraSync && docUI.ActiveGraphicalView is View3D view)
                    {
                        dispatcher.BeginInvoke(new System.Action(() => socket.UpdateViewOrientation3D(view.GetOrientation(), true)));
                    }
                    return true;
                case "CameraChanged":
                    if (m_enableCameraSync)
                    {
                        // The queued call captures json; SetCamera then reads Eye, Up and Forward
                        // from it, each an object with X, Y and Z.
                        dispatcher.BeginInvoke(new System.Action(() => SetCamera(docUI, json)));
                    }
                    return true;
                default:
                    return true;
            }
        }

        private static void SetCamera(UIDocument docUI, JObject json)
        {
            if (!(docUI.ActiveGraphicalView is View3D view))
            {
                return;
            }
            XYZ Point(string name) => new XYZ((double)json[name]["X"], (double)json[name]["Y"], (double)json[name]["Z"]);
            using (Transaction transaction = new Transaction(docUI.Document, "Conceptual-design camera"))
            {
                transaction.Start();
                // ViewOrientation3D takes eye, up, then forward, so the message's Up is passed
                // before Forward.
                view.SetOrientation(new ViewOrientation3D(Point("Eye"), Point("Up"), Point("Forward")));
                transaction.Commit();
            }
        }
    }
}
