// Stand-in for the maker's ribbon library: one notification of its task dialog to the callback.
namespace Autodesk.Windows
{
    public class TaskDialogCallbackArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public string Hyperlink { get; set; }
        public int ButtonId { get; set; }
    }
}
