// Stand-in for the steel link library: makes the host element of a steel object: a structural framing instance along a beam's system line.
using System.Linq;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.SteelConnections.ASRvtGeomConversions;

namespace Autodesk.SteelConnections.ASRvtFamilyMapping
{
    public static class RvtCreator
    {
        /// <summary>A framing instance from the beam's start to its end (millimetres to feet), named by its section; none for a beam of no length.</summary>
        public static Element CreateBeam(Document document, Beam beam)
        {
            var start = GeometryConversion.ScaleToFeet(GeometryConversion.ToXYZ(beam.GetPointAtStart()));
            var end = GeometryConversion.ScaleToFeet(GeometryConversion.ToXYZ(beam.GetPointAtEnd()));
            if (start.IsAlmostEqualTo(end))
                return null;
            var instance = new FamilyInstance(document)
            {
                Name = beam.GetProfType().RunName,
                Category = Category.GetCategory(document, BuiltInCategory.OST_StructuralFraming),
                Location = new LocationCurve(Line.CreateBound(start, end)),
            };
            document.AddElement(instance);
            return instance;
        }
    }
}
