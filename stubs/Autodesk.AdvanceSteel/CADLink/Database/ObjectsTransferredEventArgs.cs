// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADLink.Database.ObjectsTransferredEventArgs, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public partial class ObjectsTransferredEventArgs
    {
        public global::Autodesk.AdvanceSteel.CADLink.Database.Database Db { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.FilerObject ObjOld { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.FilerObject ObjNew { get; set; }
    }
}
