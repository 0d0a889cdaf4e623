// Stand-in for the host's API: an add-in's builder of the items it adds to the view's context menu.
namespace Autodesk.Revit.UI
{
    public interface IContextMenuCreator
    {
        void BuildContextMenu(ContextMenu menu);
    }
}
