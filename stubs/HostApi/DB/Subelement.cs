// Stand-in for the host's API: Subelement, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class Subelement
    {
        public dynamic GetParameterValue(global::Autodesk.Revit.DB.ElementId p0) { return default; }
        public void SetParameterValue(global::Autodesk.Revit.DB.ElementId p0, global::Autodesk.Revit.DB.ParameterValue p1) { }
        public global::System.Collections.Generic.IEnumerable<dynamic> GetAllParameters() { return new global::System.Collections.Generic.List<dynamic>(); }
    }
}
