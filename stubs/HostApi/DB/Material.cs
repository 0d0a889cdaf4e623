// Stand-in for the host's API: Material, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class Material : global::Autodesk.Revit.DB.Element
    {
        public Material(global::Autodesk.Revit.DB.Document document) : base(document) { }
        public global::Autodesk.Revit.DB.ElementId StructuralAssetId { get; set; }
    }
}
