// Stand-in for the host's API: an add-in's dockable pane, set up when the host registers it.
namespace Autodesk.Revit.UI
{
    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}
