// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.DatabaseManager, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class DatabaseManager
    {
        public static global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId GetReprId(global::Autodesk.AdvanceSteel.CADAccess.FilerObject p0) { return default; }
        public static global::Autodesk.AdvanceSteel.CADAccess.FilerObject Open(global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId p0) { return default; }
        public static global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId GetFilerObjectId(global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId p0) { return default; }
        public static void GetModelObjectIds(out global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId[] p0, global::Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter p1, object p2) { p0 = default; }
        public static void GetModelObjectIds(out global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId[] p0, global::Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter p1) { p0 = default; }
    }
}
