// Stand-in for the host's API: SteelElementTempGeometryContainer, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementTempGeometryContainer
    {
        public void Reset() { }
        public global::Autodesk.Revit.DB.Steel.SteelElementGeometryData AddGeometryData(object p0) { return default; }
        public global::Autodesk.Revit.DB.Steel.SteelElementGeometryHistoryData AddGeometryHistoryData(object p0) { return default; }
    }
}
