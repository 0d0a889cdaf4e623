// Stand-in for the host's API: the internal forces and moments at one end of an analytical member.
namespace Autodesk.Revit.DB.Structure
{
    public class MemberForces
    {
        public MemberForces(bool start, XYZ force, XYZ moment)
        {
            Start = start;
            Force = force;
            Moment = moment;
        }

        /// <summary>True at the member's start, false at its end.</summary>
        public bool Start { get; set; }
        public XYZ Force { get; set; }
        public XYZ Moment { get; set; }
    }
}
