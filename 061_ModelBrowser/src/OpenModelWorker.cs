using System.Windows.Controls;
using Autodesk.Revit.UI;
using ModelBrowser.Journal;
using UserInterfaceUtility.Framework.APIHandlers;

namespace ModelBrowser
{
    // The open cloud model worker.
    public class OpenModelWorker : IExternalEventWorker
    {
        /// <summary>
        /// Set before queuing so the open runs against the browser that asked for it.
        /// </summary>
        public Control UIControl { get; set; }
        private string m_itemJsonString;
        private string m_action;

        public OpenModelWorker(string action, string item)
        {
            m_action = action;
            m_itemJsonString = item;
        }

        // The execution, which is called from external event
        public void Execute(UIApplication revitApp)
        {
            OpenModelWrapper.Execute(revitApp, UIControl, m_action, m_itemJsonString);
        }

        // The task name.
        public string GetName()
        {
            return "OpenCloudModelWorker";
        }

        #region Private/public methods
        /// <summary>
        /// Returns whether the request was accepted by the events manager; the open itself happens
        /// later.
        /// </summary>
        public static bool OpenModel(Control control, string action, string item)
        {
            var openModelWorker = new OpenModelWorker(action, item) { UIControl = control };

            // Send the request and cache it inside ExternalEventsManager, the main usage
            // of sending the request is to switch back to the main UI thread.
            var manager = ExternalEventsManager.Instance;
            var result = manager.Execute(openModelWorker);

            return result;
        }
        #endregion Private/public methods
    }
}
