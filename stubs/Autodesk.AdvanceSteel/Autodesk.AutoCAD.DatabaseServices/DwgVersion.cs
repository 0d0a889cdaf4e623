// Stand-in for the drawing database library: the file format version a drawing is saved in.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1032,
    }
}
