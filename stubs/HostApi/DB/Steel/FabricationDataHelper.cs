// Stand-in for the host's API: FabricationDataHelper, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class FabricationDataHelper
    {
        public static global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.ElementId> AddFabricationData(global::Autodesk.Revit.DB.Document p0, global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Element> p1, bool p2, bool p3) { return new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.ElementId>(); }
    }
}
