// Stand-in for the host's API: SteelParameterGetter, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelParameterGetter
    {
        public static global::Autodesk.Revit.DB.ParameterValue GetValue(object p0, global::Autodesk.Revit.DB.ElementId p1, global::Autodesk.Revit.DB.Document p2) { return default; }
    }
}
