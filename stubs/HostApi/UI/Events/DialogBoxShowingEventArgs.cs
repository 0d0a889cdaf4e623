// Stand-in for the host's API: a dialog the host is about to show; a handler may answer it in the user's place.
namespace Autodesk.Revit.UI.Events
{
    public class DialogBoxShowingEventArgs : System.EventArgs
    {
        public DialogBoxShowingEventArgs(string dialogId)
        {
            DialogId = dialogId;
        }

        public string DialogId { get; }

        /// <summary>Stand-in plumbing: the answer a handler gave in the user's place; null when the dialog is shown.</summary>
        public int? OverriddenResult { get; private set; }

        public bool OverrideResult(int resultCode)
        {
            OverriddenResult = resultCode;
            return true;
        }
    }
}
