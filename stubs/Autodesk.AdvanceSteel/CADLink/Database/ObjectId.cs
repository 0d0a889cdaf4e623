// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADLink.Database.ObjectId, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public partial class ObjectId
    {
        public ObjectId() { }
        public dynamic AsOldId() { return default; }
        public string Handle { get; set; }
        public bool IsNull() { return default; }
        public ObjectId(object p0) { }
        public static global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId kNull { get; set; }
    }
}
