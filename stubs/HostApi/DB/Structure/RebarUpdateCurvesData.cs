// Stand-in for the host's API: what the host tells a rebar update server about the free-form set it regenerates.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarUpdateCurvesData
    {
        private readonly Document m_document;
        private readonly Dictionary<(int end, int bar), XYZ> m_terminationNormals = new Dictionary<(int end, int bar), XYZ>();
        private int m_cycleCounter;

        /// <summary>Stand-in plumbing: the host makes this for the set it regenerates.</summary>
        public RebarUpdateCurvesData(Document document)
        {
            m_document = document;
        }

        /// <summary>Stand-in plumbing: the set's settings and its bars as they stood.</summary>
        public RebarLayoutRule LayoutRule { get; set; } = RebarLayoutRule.Single;
        /// <summary>Stand-in plumbing.</summary>
        public int BarsNumber { get; set; } = 1;
        /// <summary>Stand-in plumbing.</summary>
        public double BarModelDiameter { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public double BendingRadius { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public RebarStyle Style { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public StirrupTieAttachmentType AttachmentType { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public List<RebarConstraint> CustomConstraints { get; } = new List<RebarConstraint>();
        /// <summary>Stand-in plumbing.</summary>
        public RebarConstraint StartConstraint { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public RebarConstraint EndConstraint { get; set; }
        /// <summary>Stand-in plumbing.</summary>
        public List<int> ChangedCustomHandles { get; } = new List<int>();
        /// <summary>Stand-in plumbing.</summary>
        public List<IList<Curve>> BarGeometry { get; } = new List<IList<Curve>>();

        public double Spacing { get; set; }
        public bool IsReversed { get; set; }
        public bool HostMirrored { get; set; }
        public bool CycleCounterChanged { get; set; }
        public string ErrorMessage { get; set; }
        public AlignedFreeFormSetOrientationOptions AlignedFreeFormSetOrientationOptions { get; set; }
        public bool IsStyleChanged { get; set; }
        public bool IsStartConstraintChanged { get; set; }
        public bool IsEndConstraintChanged { get; set; }
        public bool IsSpacingChanged { get; set; }
        public bool IsLayoutChanged { get; set; }
        public bool IsBarsNumberChanged { get; set; }
        public bool IsBendingRadiusChanged { get; set; }
        public bool IsAttachmentTypeChanged { get; set; }
        public bool AreWorkshopInstructionsChanged { get; set; }
        public bool AreOrientationOptionsChanged { get; set; }

        public Document GetDocument() => m_document;
        public RebarLayoutRule GetLayoutRule() => LayoutRule;
        public int GetBarsNumber() => BarsNumber;
        public int GetNumberOfBars() => BarGeometry.Count;
        public double GetBarModelDiameter() => BarModelDiameter;
        public double GetBendingRadius() => BendingRadius;
        public RebarStyle GetRebarStyle() => Style;
        public StirrupTieAttachmentType GetAttachmentType() => AttachmentType;
        public IList<RebarConstraint> GetCustomConstraints() => CustomConstraints;
        public RebarConstraint GetStartConstraint() => StartConstraint;
        public RebarConstraint GetEndConstraint() => EndConstraint;
        public IList<int> GetChangedCustomHandles() => ChangedCustomHandles;
        public IList<Curve> GetBarGeometry(int barIndex) => BarGeometry[barIndex];
        public int GetCycleCounter() => m_cycleCounter;
        public void SetCycleCounter(int counter) => m_cycleCounter = counter;

        /// <summary>The normal of the plane that ends a bar at its start (0) or end (1); null when none was set.</summary>
        public XYZ GetTerminationPlaneNormalForBarIdx(int end, int barIndex) =>
            m_terminationNormals.TryGetValue((end, barIndex), out var normal) ? normal : null;

        public void SetTerminationPlaneNormalForBarIdx(int end, int barIndex, XYZ normal) => m_terminationNormals[(end, barIndex)] = normal;
    }
}
