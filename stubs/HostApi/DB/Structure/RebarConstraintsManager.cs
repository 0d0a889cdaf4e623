// Stand-in for the host's API: the constraints on the handles of a rebar set.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarConstraintsManager
    {
        private readonly Rebar m_rebar;

        internal RebarConstraintsManager(Rebar rebar)
        {
            m_rebar = rebar;
        }

        /// <summary>The set's handles: a single bar has no out-of-plane extent.</summary>
        public IList<RebarConstrainedHandle> GetAllHandles() =>
            new[] { RebarHandleType.RebarPlane, RebarHandleType.OutOfPlaneExtent, RebarHandleType.StartOfBar, RebarHandleType.EndOfBar }
                .Where(type => type != RebarHandleType.OutOfPlaneExtent || m_rebar.LayoutRule != RebarLayoutRule.Single)
                .Select(type => new RebarConstrainedHandle(m_rebar, type)).ToList();

        public IList<RebarConstrainedHandle> GetAllConstrainedHandles() => GetAllHandles().Where(h => GetCurrentConstraintOnHandle(h) != null).ToList();

        public RebarConstraint GetCurrentConstraintOnHandle(RebarConstrainedHandle handle) =>
            m_rebar.ParameterStore.TryGetValue(RebarConstraint.Key(handle.GetHandleType()), out var value) && value is string text && text.Length > 0
                ? RebarConstraint.Read(m_rebar, handle.GetHandleType(), text) : null;

        public RebarConstraint GetPreferredConstraintOnHandle(RebarConstrainedHandle handle) => GetCurrentConstraintOnHandle(handle);

        /// <summary>
        /// What the handle can be held to on the target: the plane or out-of-plane extent of another set (the plane only, for a single bar),
        /// else a fixed distance to a face of the host element.
        /// </summary>
        public IList<RebarConstraint> GetConstraintCandidatesForHandle(RebarConstrainedHandle handle, ElementId targetElementId)
        {
            var target = m_rebar.Document.GetElement(targetElementId);
            if (target == null || target.Id == m_rebar.Id)
            {
                return new List<RebarConstraint>();
            }
            if (target is Rebar rebar)
            {
                return new[] { TargetRebarConstraintType.RebarPlane, TargetRebarConstraintType.OutOfPlaneExtent }
                    .Where(type => type == TargetRebarConstraintType.RebarPlane || rebar.LayoutRule != RebarLayoutRule.Single)
                    .Select(type => new RebarConstraint(m_rebar, handle.GetHandleType(), RebarConstraintType.ToOtherRebar, targetElementId, type)).ToList();
            }
            return new List<RebarConstraint> { new RebarConstraint(m_rebar, handle.GetHandleType(), RebarConstraintType.FixedDistanceToHostFace, targetElementId, TargetRebarConstraintType.RebarPlane) };
        }

        /// <summary>Holds the constraint's handle by it from now on.</summary>
        public void SetPreferredConstraint(RebarConstraint constraint) => m_rebar.ParameterStore[RebarConstraint.Key(constraint.HandleType)] = constraint.Write();
    }
}
