// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.ObjectId, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class ObjectId
    {
        public ObjectId() { }
        public ObjectId(object p0) { }
        public bool IsValid { get; set; }
        public global::Autodesk.AutoCAD.DatabaseServices.Database Database { get; set; }
    }
}
