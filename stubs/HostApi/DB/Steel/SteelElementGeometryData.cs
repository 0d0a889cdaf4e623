// Stand-in for the host's API: SteelElementGeometryData, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementGeometryData
    {
        public void SetGraphics(global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.GeometryObject> p0, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.GeometryObject> p1, global::System.Collections.Generic.IList<global::Autodesk.Revit.DB.GeometryObject> p2, global::Autodesk.Revit.DB.Transform p3) { }
    }
}
