// Stand-in for the host's API: SteelConnectionUtil, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelConnectionUtil
    {
        public static global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.Reference> GetInputMemberInfos(global::Autodesk.Revit.DB.Structure.StructuralConnectionHandler p0) { return new global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Reference>(); }
        public static bool IsCustomConnectionInEditMode(global::Autodesk.Revit.DB.Document p0, out global::Autodesk.Revit.DB.ElementId p1) { p1 = default; return default; }
        public static dynamic CreateStructuralConnectionHandler(global::Autodesk.Revit.DB.Document p0, global::System.Collections.Generic.List<global::Autodesk.Revit.DB.Reference> p1, object p2, string p3, object p4) { return default; }
        public static bool IsComponentOfEditedCustomConnection(global::Autodesk.Revit.DB.Document p0, global::Autodesk.Revit.DB.ElementId p1) { return default; }
    }
}
