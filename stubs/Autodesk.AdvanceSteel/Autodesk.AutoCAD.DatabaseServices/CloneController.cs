// Stand-in for the steel modelling library: Autodesk.AutoCAD.DatabaseServices.CloneController, with the members its callers use.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class CloneController
    {
        public static global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADAccess.FilerObject> GetRelatedObjects(object p0) { return new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.CADAccess.FilerObject>(); }
    }
}
