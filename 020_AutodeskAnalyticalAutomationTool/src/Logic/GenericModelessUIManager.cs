using Autodesk.Revit.UI;
using UIFrameworkServices;
using System;

namespace Autodesk.AnalyticalAutomationTools.Logic
{
    /// <summary>
    /// GenericModelessUIManager classes makes windows modelessly work in Revit UI.
    /// </summary>
    public class GenericModelessUIManager : IModelessUI
    {
        /// <summary>
        /// Guid.Empty means not registered, or the window has been closed.
        /// </summary>
        private Guid Guid { get; set; } = Guid.Empty;
        public delegate void AccessGrantedEvent(object sender, EventArgs e);
        public delegate void SelectionChangedEvent(object sender, EventArgs e);
        // Define Our events 
        event AccessGrantedEvent _accessGranted;
        event SelectionChangedEvent _selectionChanged;

        public event AccessGrantedEvent OnAccessGranted
        {
            // Only the first handler is kept; later adds are ignored while one is attached.
            add
            {
                // an avoid multi event invokes
                if (_accessGranted == null)
                    _accessGranted += value;
            }
            remove
            {
                _accessGranted -= value;
                // Clears the handler even if the removed delegate was a different one.
                _accessGranted = null; // Force this event to only posses one handler.
            }
        }

        public event SelectionChangedEvent OnSelectionChanged
        {
            add
            {
                if (_selectionChanged == null)
                    _selectionChanged += value;
            }
            remove
            {
                _selectionChanged -= value;
                _selectionChanged = null; // Force this event to only posses one handler.
            }
        }

        /// <summary>
        /// Fires only when this UI is registered and the modeless manager reports it as the
        /// currently executing UI.
        /// </summary>
        public void AccessGranted()
        {
            // check for Guid.Empty - window closed
            if (Guid.Equals(Guid.Empty) || ModelessUIManager.Instance().GetCurrentExecutingUI().Equals(Guid) == false)
                return;
            else if (_accessGranted != null)
                _accessGranted(this, EventArgs.Empty);
        }

        public void SelectionChanged()
        {
            // check for Guid.Empty - window closed
            if (Guid.Equals(Guid.Empty) || ModelessUIManager.Instance().GetCurrentExecutingUI().Equals(Guid) == false)
                return;
            else if (_selectionChanged != null)
                _selectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// CCL Framework call. Register this CCL Framework class instance.
        /// </summary>
        public void RegisterUI()
        {
            // Registers once; repeated calls keep the first Guid.
            if (Guid.Equals(Guid.Empty))
            {
                Guid = ModelessUIManager.Instance().RegisterUI(this);
            }
        }

        /// <summary>
        /// CCL Framework call. Unregister this CCL Framework class instance.
        /// </summary>
        public void UnRegisterUI()
        {
            if (!Guid.Equals(Guid.Empty))
            {
                ModelessUIManager.Instance().UnregisterUI(Guid);
                Guid = Guid.Empty;
            }
        }

        /// <summary>
        /// CCL Framework call. Request access to timed background operations.
        /// </summary>
        public void RequestAccess()
        {
            // Requesting access needs a Guid, so RegisterUI must have been called first; otherwise
            // only a journal comment is written.
            if (!Guid.Equals(Guid.Empty))
            {
                ModelessUIManager.Instance().RequestAccess(Guid);
                return;
            }
            UIFrameworkServices.JournalService.outputComment("Please RegisterUI first!");
        }
    }
}
