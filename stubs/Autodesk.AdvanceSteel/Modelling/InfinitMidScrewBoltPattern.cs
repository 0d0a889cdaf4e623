// Stand-in for the steel modelling library: a bolt pattern of rows and columns around a middle point.
using System;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class InfinitMidScrewBoltPattern : CountableScrewBoltPattern
    {
    }
}
