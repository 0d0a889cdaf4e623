// Stand-in for the maker's ribbon library: the task dialog while it is shown, as its callback sees it.
namespace Autodesk.Windows
{
    public class ActiveTaskDialog
    {
        internal ActiveTaskDialog(TaskDialog dialog)
        {
            Dialog = dialog;
        }

        /// <summary>Stand-in plumbing: the dialog shown.</summary>
        public TaskDialog Dialog { get; }
    }
}
