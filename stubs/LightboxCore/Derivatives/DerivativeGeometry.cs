// Stand-in for the viewer core library: a derivative item that is a geometry (a model view), with its own graphics items.
using System.Collections.Generic;

namespace LightboxCore.Derivatives
{
    public class DerivativeGeometry : DerivativeItem
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public List<DerivativeGeometryItem> Children { get; set; }
    }
}
