// Stand-in for the host's API: what the host hands a rebar update server to trim or extend a free-form set's bars.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarTrimExtendData
    {
        private readonly RebarUpdateCurvesData m_updateData;
        private readonly List<IList<Curve>> m_addedBars = new List<IList<Curve>>();

        /// <summary>Stand-in plumbing: the host makes this for the set it regenerates.</summary>
        public RebarTrimExtendData(RebarUpdateCurvesData updateData)
        {
            m_updateData = updateData;
        }

        /// <summary>Stand-in plumbing: the start and end faces the server chose, with their cover and offset.</summary>
        public (List<Reference> References, bool ToCover, double Offset) StartConstraint { get; private set; }
        /// <summary>Stand-in plumbing.</summary>
        public (List<Reference> References, bool ToCover, double Offset) EndConstraint { get; private set; }
        /// <summary>Stand-in plumbing: the bars added, in order.</summary>
        public IReadOnlyList<IList<Curve>> AddedBars => m_addedBars;

        public RebarUpdateCurvesData GetRebarUpdateCurvesData() => m_updateData;

        public RebarFreeFormValidationResult AddBarGeometry(IList<Curve> curves)
        {
            var result = RebarCurvesData.Validate(curves);
            if (result == RebarFreeFormValidationResult.Success)
            {
                m_addedBars.Add(curves.ToList());
            }
            return result;
        }

        public RebarFreeFormValidationResult AddBarGeometry(CurveLoop curves) => AddBarGeometry(curves.ToList());

        public void ClearAllAddedBarGeometry() => m_addedBars.Clear();

        /// <summary>Sets the faces the bars start at; false when none is given.</summary>
        public bool CreateStartConstraint(IList<Reference> targets, bool toCover, double offset)
        {
            if (targets == null || targets.Count == 0) return false;
            StartConstraint = (targets.ToList(), toCover, offset);
            return true;
        }

        /// <summary>Sets the faces the bars end at; false when none is given.</summary>
        public bool CreateEndConstraint(IList<Reference> targets, bool toCover, double offset)
        {
            if (targets == null || targets.Count == 0) return false;
            EndConstraint = (targets.ToList(), toCover, offset);
            return true;
        }
    }
}
