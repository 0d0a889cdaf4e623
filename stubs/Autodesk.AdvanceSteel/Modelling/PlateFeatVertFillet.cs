// Stand-in for the steel modelling library: a corner of a plate's contour, cut off or rounded.
using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFeatVertFillet : FeatureObject
    {
        public PlateFeatVertFillet() { }

        /// <summary>A rounding of the contour's corner (the contour's index and the vertex) by the radius.</summary>
        public PlateFeatVertFillet(int contourIndex, short vertexIndex, double radius)
        {
            ContourIndex = contourIndex;
            VertexIndex = vertexIndex;
            Radius = radius;
        }

        public int ContourIndex { get; }
        public short VertexIndex { get; }
        public FilerObject.eFilletTypes FilletType { get; set; }
        public double Length1 { get; set; }
        public double Length2 { get; set; }
        public double Radius { get; set; }
    }
}
