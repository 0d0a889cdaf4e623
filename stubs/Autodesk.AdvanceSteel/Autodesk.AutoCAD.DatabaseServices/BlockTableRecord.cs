// Stand-in for the drawing database library: a block of a drawing database.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockTableRecord
    {
        public const string ModelSpace = "*Model_Space";

        internal BlockTableRecord(ObjectId id) { ObjectId = id; }

        public ObjectId ObjectId { get; }
    }
}
