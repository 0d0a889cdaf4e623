// Stand-in for the steel modelling library: an input point a palette connection type asks for: its prompt and restriction.
namespace Autodesk.AdvanceSteel.Modelling
{
    public class InputPointInfo
    {
        public string PointSelectionText { get; set; }
        public InputPointRestriction InputPointRestriction { get; set; } = new InputPointRestriction();
    }
}
