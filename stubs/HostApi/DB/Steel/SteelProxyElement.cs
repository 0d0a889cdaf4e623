// Stand-in for the host's API: SteelProxyElement, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelProxyElement : global::Autodesk.Revit.DB.Element
    {
        public SteelProxyElement(global::Autodesk.Revit.DB.Document document) : base(document) { }
        public static global::Autodesk.Revit.DB.Steel.SteelProxyElement Create(global::Autodesk.Revit.DB.Document p0, global::Autodesk.Revit.DB.Steel.GeomObjectType p1) { return default; }
    }
}
