// Stand-in for the steel modelling library: where an input point may be picked: on which input member, and how.
namespace Autodesk.AdvanceSteel.Modelling
{
    public class InputPointRestriction
    {
        public int InputMemberIndex { get; set; }
        public int RestrictionType { get; set; }
    }
}
