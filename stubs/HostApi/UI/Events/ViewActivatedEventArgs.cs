// Stand-in for the host's API: raised after a view became the active one, in the same document or another.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs
    {
        public ViewActivatedEventArgs(View previousActiveView, View currentActiveView) : base(currentActiveView?.Document)
        {
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
    }
}
