// Stand-in for the steel modelling library: a contour feature of a plate, its gap, radius and boring.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFeatContour : FeatureObject
    {
        public double Gap { get; set; }
        public double Radius { get; set; }
        public int BoringOut { get; set; }
    }
}
