// Stand-in for the host's API: a steel element's graphics at the three detail levels, with their placement.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementGeometryData
    {
        /// <summary>Stand-in plumbing: the graphics at fine, medium and coarse detail.</summary>
        public IList<GeometryObject> Fine { get; private set; } = new List<GeometryObject>();
        public IList<GeometryObject> Medium { get; private set; } = new List<GeometryObject>();
        public IList<GeometryObject> Coarse { get; private set; } = new List<GeometryObject>();
        public Transform Placement { get; private set; } = Transform.Identity;

        public void SetGraphics(IList<GeometryObject> fine, IList<GeometryObject> medium, IList<GeometryObject> coarse, Transform placement)
        {
            Fine = fine;
            Medium = medium;
            Coarse = coarse;
            Placement = placement ?? Transform.Identity;
        }
    }
}
