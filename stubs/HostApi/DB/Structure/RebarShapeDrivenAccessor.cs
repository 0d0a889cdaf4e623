// Stand-in for the host's API: the layout of a shape-driven rebar set.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShapeDrivenAccessor
    {
        private readonly Rebar m_rebar;

        internal RebarShapeDrivenAccessor(Rebar rebar)
        {
            m_rebar = rebar;
        }

        /// <summary>Where a bar stands relative to the first: along the distribution direction.</summary>
        public Transform GetBarPositionTransform(int barPositionIndex) =>
            Transform.CreateTranslation(m_rebar.DistributionDirection * m_rebar.Offset(barPositionIndex));

        public void SetLayoutAsSingle() => m_rebar.SetLayoutAsSingle();
    }
}
