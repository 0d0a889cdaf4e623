// Stand-in for the drawing database library: the handle of an object of a drawing database.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Handle
    {
        public Handle(long value) { Value = value; }

        public long Value { get; }
    }
}
