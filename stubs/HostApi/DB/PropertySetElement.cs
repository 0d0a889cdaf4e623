// Stand-in for the host's API: an element that holds a material's structural (physical) asset.
namespace Autodesk.Revit.DB
{
    public class PropertySetElement : Element
    {
        public PropertySetElement(Document document) : base(document) { }

        public StructuralAsset StructuralAsset { get; set; }

        public StructuralAsset GetStructuralAsset() => StructuralAsset;
    }
}
