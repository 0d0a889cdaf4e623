// Stand-in for the host's API: a handle of a rebar set that constraints hold; moving it changes the set.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarConstrainedHandle
    {
        private readonly Rebar m_rebar;
        private readonly RebarHandleType m_handleType;

        internal RebarConstrainedHandle(Rebar rebar, RebarHandleType handleType)
        {
            m_rebar = rebar;
            m_handleType = handleType;
        }

        public RebarHandleType GetHandleType() => m_handleType;

        public void Move(XYZ moveVector) => m_rebar.MoveHandle(m_handleType, moveVector);
    }
}
