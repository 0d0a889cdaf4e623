// Stand-in for the host's API: a task dialog the host is about to show, with its message.
namespace Autodesk.Revit.UI.Events
{
    public class TaskDialogShowingEventArgs : DialogBoxShowingEventArgs
    {
        public TaskDialogShowingEventArgs(string dialogId, string message) : base(dialogId)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
