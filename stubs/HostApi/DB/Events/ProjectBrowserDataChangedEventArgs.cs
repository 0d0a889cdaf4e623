// Stand-in for the host's API: raised after the project browser's tree changed, or only its status (selection, expansion, active items).
namespace Autodesk.Revit.DB.Events
{
    public class ProjectBrowserDataChangedEventArgs : RevitAPIEventArgs
    {
        public ProjectBrowserDataChangedEventArgs(Document document, bool isStatusChanged, bool shouldScroll)
        {
            Document = document;
            IsStatusChanged = isStatusChanged;
            ShouldScroll = shouldScroll;
        }

        public Document Document { get; }
        public bool IsStatusChanged { get; }
        /// <summary>Whether the browser should scroll to its first visible item.</summary>
        public bool ShouldScroll { get; }
    }
}
