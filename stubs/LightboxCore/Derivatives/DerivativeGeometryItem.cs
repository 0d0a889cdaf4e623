// Stand-in for the viewer core library: an item of a geometry, e.g. its "graphics" file.
namespace LightboxCore.Derivatives
{
    public class DerivativeGeometryItem
    {
        public string Role { get; set; }
        public string Urn { get; set; }
    }
}
