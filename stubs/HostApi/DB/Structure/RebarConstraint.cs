// Stand-in for the host's API: a constraint that holds a handle of a rebar set to a target. Kept in the model as the set's parameter
// "Constraint.<handle>" ("type;targetId;targetRebarType;bound;clearSpacing;distance").
using System;
using System.Globalization;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarConstraint
    {
        private readonly Rebar m_rebar;
        private readonly RebarConstraintType m_type;
        private readonly ElementId m_targetId;
        private readonly TargetRebarConstraintType m_targetRebarType;
        private bool m_bound;
        private bool m_clearSpacing;
        private double m_distance;

        internal RebarConstraint(Rebar rebar, RebarHandleType handleType, RebarConstraintType type, ElementId targetId, TargetRebarConstraintType targetRebarType)
        {
            m_rebar = rebar;
            HandleType = handleType;
            m_type = type;
            m_targetId = targetId;
            m_targetRebarType = targetRebarType;
        }

        /// <summary>Stand-in plumbing: a constraint of a free-form set's custom handle to host faces.</summary>
        public RebarConstraint(Document document, int customHandleTag, System.Collections.Generic.IList<Reference> targets, RebarConstraintType type, double distance)
        {
            m_document = document;
            m_customHandleTag = customHandleTag;
            m_targets = new System.Collections.Generic.List<Reference>(targets);
            m_type = type;
            m_targetId = targets.Count > 0 ? targets[0].ElementId : ElementId.InvalidElementId;
            m_distance = distance;
        }

        private readonly Document m_document;
        private readonly int m_customHandleTag = -1;
        private readonly System.Collections.Generic.List<Reference> m_targets;

        internal RebarHandleType HandleType { get; }

        public int NumberOfTargets => m_targets?.Count ?? 1;

        public int GetCustomHandleTag() => m_customHandleTag;

        /// <summary>The face of the target; the faces of the stand-in's elements stand in the model's coordinates, so the transform stays as given.</summary>
        public Face GetTargetHostFaceAndTransform(int targetIndex, Transform transform)
        {
            var reference = GetTargetHostFaceReference(targetIndex);
            var element = (m_document ?? m_rebar.Document).GetElement(reference.ElementId);
            int index = 0;
            foreach (var geometryObject in element.get_Geometry(new Options()))
            {
                if (!(geometryObject is Solid solid)) continue;
                foreach (var face in solid.Faces)
                {
                    if (index++ == reference.FaceIndex) return face;
                }
            }
            return null;
        }

        /// <summary>A face of an element of the model can hold the handle.</summary>
        public bool IsReferenceValidForConstraint(Reference reference) =>
            reference != null && reference.FaceIndex >= 0 && (m_document ?? m_rebar.Document).GetElement(reference.ElementId) != null;

        public RebarConstraintType GetConstraintType() => m_type;

        public Element GetTargetElement() => (m_document ?? m_rebar.Document).GetElement(m_targetId);

        public bool IsToOtherRebar() => m_type == RebarConstraintType.ToOtherRebar;

        public bool IsToSurface() => !IsToOtherRebar();

        public bool IsToHostFaceOrCover() => !IsToOtherRebar();

        public bool IsToCover() => m_type == RebarConstraintType.ToCover;

        public bool IsFixedDistanceToHostFace() => m_type == RebarConstraintType.FixedDistanceToHostFace;

        /// <summary>A handle at a bar's end holds the bar's ends; the plane handles hold the set.</summary>
        public bool ConstrainsRebarEnds() => HandleType == RebarHandleType.StartOfBar || HandleType == RebarHandleType.EndOfBar;

        public TargetRebarConstraintType GetTargetRebarConstraintType() => IsToOtherRebar() ? m_targetRebarType
            : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The constraint is not to another rebar.");

        public bool TargetIsBarBend() => IsToOtherRebar() && m_targetRebarType == TargetRebarConstraintType.BarBend;

        public bool TargetIsHookBend() => IsToOtherRebar() && m_targetRebarType == TargetRebarConstraintType.HookBend;

        public bool TargetRebarConstraintTypeIsEdge() => IsToOtherRebar() && m_targetRebarType == TargetRebarConstraintType.Edge;

        /// <summary>
        /// This stub always gives 0, unlike Revit, which gives the number of the edge of the target
        /// bar that the handle is held to.
        /// </summary>
        public int GetTargetRebarEdgeNumber() => 0;

        /// <summary>The cover of the host face that a cover constraint holds to: the host's parameter "CoverTypeId".</summary>
        public RebarCoverType GetTargetCoverType(int targetIndex) =>
            IsToCover() && GetTargetElement().ParameterStore.TryGetValue("CoverTypeId", out var id) ? GetTargetElement().Document.GetElement(id as ElementId) as RebarCoverType : null;

        /// <summary>
        /// This stub ignores the index and always answers FaceWithTagId, unlike Revit, which
        /// reports which face of the host the given target is, such as its top or bottom.
        /// </summary>
        public RebarConstraintTargetHostFaceType GetRebarConstraintTargetHostFaceType(int targetIndex) => RebarConstraintTargetHostFaceType.FaceWithTagId;

        public Reference GetTargetHostFaceReference(int targetIndex) => m_targets != null ? m_targets[targetIndex] : new Reference(GetTargetElement());

        public void SetToBindHandleWithTarget(bool bind) => m_bound = bind;

        public bool IsBindingHandleWithTarget() => m_bound;

        public void SetToUseClearBarSpacing(bool clearSpacing) => m_clearSpacing = clearSpacing;

        public bool IsUsingClearBarSpacing() => m_clearSpacing;

        public void SetDistanceToTargetRebar(double distance) => m_distance = distance;

        public double GetDistanceToTargetRebar() => m_distance;

        public double GetDistanceToTargetCover() => m_distance;

        public double GetDistanceToTargetHostFace() => m_distance;

        internal static string Key(RebarHandleType handleType) => "Constraint." + handleType;

        internal string Write() => FormattableString.Invariant($"{m_type};{m_targetId.Value};{m_targetRebarType};{(m_bound ? 1 : 0)};{(m_clearSpacing ? 1 : 0)};{m_distance}");

        internal static RebarConstraint Read(Rebar rebar, RebarHandleType handleType, string text)
        {
            var parts = text.Split(';');
            return new RebarConstraint(rebar, handleType, (RebarConstraintType)Enum.Parse(typeof(RebarConstraintType), parts[0]), new ElementId(long.Parse(parts[1])),
                (TargetRebarConstraintType)Enum.Parse(typeof(TargetRebarConstraintType), parts[2]))
            {
                m_bound = parts[3] == "1",
                m_clearSpacing = parts[4] == "1",
                m_distance = double.Parse(parts[5], CultureInfo.InvariantCulture),
            };
        }
    }
}
