// Stand-in for the host's API: SteelMarksUtils, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelMarksUtils
    {
        public static string GetMarkData(global::Autodesk.Revit.DB.Reference p0, global::Autodesk.Revit.DB.Document p1) { return default; }
        public static string GetSinglePartMarkData(global::Autodesk.Revit.DB.Reference p0, global::Autodesk.Revit.DB.Document p1) { return default; }
        public static bool HasMarkData(global::Autodesk.Revit.DB.Reference p0, global::Autodesk.Revit.DB.Document p1) { return default; }
        public static bool HasSinglePartMarkData(global::Autodesk.Revit.DB.Reference p0, global::Autodesk.Revit.DB.Document p1) { return default; }
    }
}
