using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Autodesk.SteelConnectionsDB.Utils
{
    /// <summary>Builds the graphics of a steel object at the three detail levels; the steel engine stand-in gives no geometry, so the lists stay empty.</summary>
    internal static class SteelGraphicsUtilities
    {
        public static GraphicsGenerationDataHistory GetGraphics(Document document, object steelObject, out IList<GeometryObject> fine, out IList<GeometryObject> medium, out IList<GeometryObject> coarse, out Transform transform, GraphicsGenerationDataHistory previous, bool forceRegeneration, bool temporary)
        {
            fine = new List<GeometryObject>();
            medium = new List<GeometryObject>();
            coarse = new List<GeometryObject>();
            transform = Transform.Identity;
            return previous ?? new GraphicsGenerationDataHistory();
        }
    }
}
