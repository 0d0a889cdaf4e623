// Stand-in for the steel modelling library: opens the objects of the current database by id.
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.DocumentManagement;

namespace Autodesk.AdvanceSteel.CADAccess
{
    public static class DatabaseManager
    {
        public static FilerObject Open(ObjectId id) => FilerObject.GetFilerObject(id);

        /// <summary>The id of the object's drawing entity; here the object is its own entity.</summary>
        public static ObjectId GetReprId(FilerObject obj) => obj?.GetObjectId() ?? ObjectId.kNull;

        /// <summary>The id of the steel object of a drawing entity; here the entity is the object.</summary>
        public static ObjectId GetFilerObjectId(ObjectId reprId) => reprId;

        public static void GetModelObjectIds(out ObjectId[] ids, ClassTypeFilter filter) =>
            GetModelObjectIds(out ids, filter, DocumentManager.GetCurrentDatabase());

        public static void GetModelObjectIds(out ObjectId[] ids, ClassTypeFilter filter, CADLink.Database.Database database) =>
            ids = database?.OpenDatabase.GetObjectIds(filter).ToArray() ?? new ObjectId[0];
    }
}
