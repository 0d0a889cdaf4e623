// Stand-in for the host's API: the host asks a rebar update server where its handles stand on a free-form set.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarHandlePositionData
    {
        private readonly List<IList<Curve>> m_bars;
        private readonly IList<Curve> m_distributionPath;

        /// <summary>Stand-in plumbing: the host makes this from the set's bars and distribution path.</summary>
        public RebarHandlePositionData(List<IList<Curve>> bars, IList<Curve> distributionPath)
        {
            m_bars = bars;
            m_distributionPath = distributionPath;
        }

        /// <summary>Stand-in plumbing: the position of each handle the server placed.</summary>
        public Dictionary<int, XYZ> Positions { get; } = new Dictionary<int, XYZ>();

        public int GetNumberOfBars() => m_bars.Count;
        public IList<Curve> GetBarGeometry(int barIndex) => m_bars[barIndex];
        public IList<Curve> GetDistributionPath() => m_distributionPath;
        public void SetPosition(int tag, XYZ position) => Positions[tag] = position;
    }
}
