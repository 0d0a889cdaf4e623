// Stand-in for the host's API: the colours (and transparencies, 0 to 1) an outside model's objects are drawn with: the
// objects asked for in the override colour, the others in the default colour.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Enums
{
    public class GraphicsData
    {
        public Color overrideColor;
        public double overrideColorTransparency;
        public Color defaultColor;
        public double defaultColorTransparency;
    }
}
