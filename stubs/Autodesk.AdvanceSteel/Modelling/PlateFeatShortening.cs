// Stand-in for the steel modelling library: a plate shortened at an edge by a distance and an angle.
using System;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class PlateFeatShortening : FeatureObject
    {
        public double Distance { get; set; }
        public double Angle { get; set; }
        public double SuctionDistance { get; set; }
        public bool IsCutStraight { get; set; }
    }
}
