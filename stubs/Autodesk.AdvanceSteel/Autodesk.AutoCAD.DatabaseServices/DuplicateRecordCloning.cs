// Stand-in for the drawing database library: what a copy does with a record the target already holds.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DuplicateRecordCloning
    {
        Replace,
    }
}
