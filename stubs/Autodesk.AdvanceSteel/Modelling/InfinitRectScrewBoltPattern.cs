// Stand-in for the steel modelling library: a bolt pattern of rows and columns from a corner, with edge distances.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class InfinitRectScrewBoltPattern : CountableScrewBoltPattern
    {
        public double Wx { get; set; }
        public double Wy { get; set; }
    }
}
