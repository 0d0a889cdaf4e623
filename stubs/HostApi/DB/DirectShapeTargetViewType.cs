// Stand-in for the host's API: the views a direct shape's geometry is shown in.
namespace Autodesk.Revit.DB
{
    public enum DirectShapeTargetViewType
    {
        Default,
        Model,
        DrawingView
    }
}
