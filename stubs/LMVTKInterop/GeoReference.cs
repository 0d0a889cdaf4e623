// Stand-in for the native viewable-package toolkit wrapper (LMVTKInterop): a package's geographic reference.
namespace LMVTKInterop
{
    public class GeoReference
    {
        public string CoordinateSystem { get; set; }
        public string Transformation { get; set; }
    }
}
