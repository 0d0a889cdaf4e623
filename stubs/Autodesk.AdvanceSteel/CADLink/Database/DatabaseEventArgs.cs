// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADLink.Database.DatabaseEventArgs, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADLink.Database
{
    public partial class DatabaseEventArgs
    {
        public global::Autodesk.AdvanceSteel.CADLink.Database.Database Db { get; set; }
        public global::Autodesk.AdvanceSteel.CADAccess.FilerObject Obj { get; set; }
    }
}
