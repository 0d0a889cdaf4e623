// Stand-in for the viewer core library: an item of a derivative; its role says whether it is a resource, graphics or a geometry (view).

namespace LightboxCore.Derivatives
{
    public class DerivativeItem
    {
        public enum DerivativeItemRole
        {
            DerivativeResource,
            Graphics,
            Geometry,
        }

        public DerivativeItemRole Role { get; set; }
    }
}
