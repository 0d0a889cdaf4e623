/*
 * Keeps one socket for each document in a shared dictionary guarded by a lock. The command is
 * enabled only in a project document, not a family document. Launch does nothing while a live
 * process is linked; otherwise it puts a new socket in the entry, starts the program and gives the
 * socket its process id. Document events find the socket by document and forward name and camera
 * changes. Closing a document stops its socket and removes every entry that points at it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LaunchFormIt
{
    /// <summary>
    /// The host's command that launches the conceptual-design program: starts it (found on the PATH) and links it to the
    /// active document, one link a document, which follows the document's name and 3D camera.
    /// </summary>
    public static class LaunchFormItCommand
    {
        public const string CommandName = "ID_LAUNCH_FORMIT";

        /// <summary>
        /// Keyed by document; every read and write goes through lock(sockets_).
        /// </summary>
        private static readonly Dictionary<Document, CommunicationWebSocket> sockets_ = new Dictionary<Document, CommunicationWebSocket>();

        public static void BindCommand(UIControlledApplication application)
        {
            AddInCommandBinding binding = application.CreateAddInCommandBinding(RevitCommandId.LookupCommandId(CommandName));
            // The command is disabled when there is no active document or the document is a
            // family.
            binding.CanExecute += (sender, args) => args.CanExecute = args.ActiveDocument != null && !args.ActiveDocument.IsFamilyDocument;
            binding.Executed += (sender, args) => Launch(((UIApplication)sender).ActiveUIDocument);
        }

        private static void Launch(UIDocument uiDoc)
        {
            CommunicationWebSocket socket;
            lock (sockets_)
            {
                // A socket whose GetFormItProcessId returns -1 counts as dead and is replaced
                // below; a live one makes the command do nothing.
                if (sockets_.TryGetValue(uiDoc.Document, out socket) && socket.GetFormItProcessId() != -1)
                {
                    return;
                }
                // The socket gets the dispatcher of the thread that runs the command.
                socket = new CommunicationWebSocket(uiDoc, Dispatcher.CurrentDispatcher);
                sockets_[uiDoc.Document] = socket;
            }
            // The program is started after the lock is released, and the socket learns the new
            // process's id only after that.
            Process formIt = Process.Start(new ProcessStartInfo("FormIt") { UseShellExecute = false });
            socket.Start(formIt.Id);
        }

        private static CommunicationWebSocket Find(Document document)
        {
            lock (sockets_)
            {
                return sockets_.TryGetValue(document, out var socket) ? socket : null;
            }
        }

        public static void OnDocumentClosing(Document document)
        {
            CommunicationWebSocket socket = Find(document);
            if (socket != null)
            {
                socket.Stop();
                RemoveCommunicationWebSocket(socket);
            }
        }

        /// <summary>
        /// These forwarders do nothing when the document has no socket.
        /// </summary>
        public static void OnDocumentNameChanged(Document document) => Find(document)?.OnDocumentNameChanged(document.Title);

        public static void UpdateViewOrientation3D(UIDocument uiDoc, ViewOrientation3D orientation) => Find(uiDoc.Document)?.UpdateViewOrientation3D(orientation);

        public static void RemoveCommunicationWebSocket(CommunicationWebSocket socket)
        {
            lock (sockets_)
            {
                // Loops over a copy because entries are removed during the loop; one socket stored
                // under several documents loses every entry.
                foreach (var pair in new List<KeyValuePair<Document, CommunicationWebSocket>>(sockets_))
                {
                    if (pair.Value == socket)
                    {
                        sockets_.Remove(pair.Key);
                    }
                }
            }
        }

        public static void ShowTaskDialog(string title, string instruction, string content, string footer)
        {
            TaskDialog dialog = new TaskDialog(title) { MainInstruction = instruction, MainContent = content, FooterText = footer };
            dialog.Show();
        }
    }
}
