// Stand-in for the host's API: the bars a rebar update server generates for a free-form set.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarCurvesData
    {
        private readonly RebarUpdateCurvesData m_updateData;
        private readonly List<IList<Curve>> m_addedBars = new List<IList<Curve>>();

        /// <summary>Stand-in plumbing: the host makes this for the set it regenerates.</summary>
        public RebarCurvesData(RebarUpdateCurvesData updateData)
        {
            m_updateData = updateData;
        }

        /// <summary>Stand-in plumbing: the path the bars were distributed along, as the server set it.</summary>
        public IList<Curve> DistributionPath { get; private set; }

        /// <summary>Stand-in plumbing: the bars added, in order.</summary>
        public int AddedBarCount => m_addedBars.Count;

        public RebarUpdateCurvesData GetRebarUpdateCurvesData() => m_updateData;

        /// <summary>Checks that the curves are present, not degenerate and continuous, then keeps them as the next bar.</summary>
        public RebarFreeFormValidationResult AddBarGeometry(IList<Curve> curves)
        {
            var result = Validate(curves);
            if (result == RebarFreeFormValidationResult.Success)
            {
                m_addedBars.Add(curves.ToList());
            }
            return result;
        }

        public RebarFreeFormValidationResult AddBarGeometry(CurveLoop curves) => AddBarGeometry(curves.ToList());

        public List<Curve> GetAddedBarGeometry(int barIndex) => m_addedBars[barIndex].ToList();

        public void ClearAllAddedBarGeometry() => m_addedBars.Clear();

        public RebarFreeFormValidationResult SetDistributionPath(IList<Curve> path)
        {
            var result = Validate(path);
            if (result == RebarFreeFormValidationResult.Success)
            {
                DistributionPath = path.ToList();
            }
            return result;
        }

        internal static RebarFreeFormValidationResult Validate(IList<Curve> curves)
        {
            if (curves == null || curves.Count == 0)
                return RebarFreeFormValidationResult.NoCurves;
            if (curves.Any(curve => curve.Length < 1e-9))
                return RebarFreeFormValidationResult.ZeroLengthCurve;
            for (int i = 1; i < curves.Count; i++)
            {
                if (!curves[i - 1].GetEndPoint(1).IsAlmostEqualTo(curves[i].GetEndPoint(0)))
                    return RebarFreeFormValidationResult.CurvesNotContinuous;
            }
            return RebarFreeFormValidationResult.Success;
        }
    }
}
