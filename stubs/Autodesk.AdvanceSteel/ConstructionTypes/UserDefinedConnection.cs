// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnection, with the members its callers use.
namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class UserDefinedConnection : global::Autodesk.AdvanceSteel.CADAccess.FilerObject
    {
        public static global::Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnection CreateTemplate(global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase p0, string p1, global::Autodesk.AdvanceSteel.Modelling.Beam p2, object p3, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p4) { return default; }
        public static global::Autodesk.AdvanceSteel.ConstructionTypes.UserDefinedConnection CreateTemplate(global::Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase p0, string p1, global::Autodesk.AdvanceSteel.Modelling.Beam p2, global::Autodesk.AdvanceSteel.Modelling.Beam p3, global::Autodesk.AdvanceSteel.Modelling.Beam p4, global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADLink.Database.ObjectId> p5) { return default; }
        public dynamic Drivens { get; set; }
        public string Name { get; set; }
    }
}
