// Stand-in for the drawing database library: an object id of a copy's source and the id of the copy.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class IdPair
    {
        public IdPair(ObjectId key, ObjectId value)
        {
            Key = key;
            Value = value;
        }

        public ObjectId Key { get; }
        public ObjectId Value { get; }
    }
}
