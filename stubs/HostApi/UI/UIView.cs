// Stand-in for the host's API: a view open in the host's window.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIView
    {
        /// <summary>Stand-in plumbing: the window of a view (the host and its preview control make them).</summary>
        public UIView(ElementId viewId)
        {
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        /// <summary>Fits the model into the view's window: the stand-in draws no window, so nothing changes.</summary>
        public void ZoomToFit() { }
    }
}
