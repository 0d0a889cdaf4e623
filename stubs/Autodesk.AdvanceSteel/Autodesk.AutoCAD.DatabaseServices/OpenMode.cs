// Stand-in for the drawing database library: how an object is opened in a transaction.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
    }
}
