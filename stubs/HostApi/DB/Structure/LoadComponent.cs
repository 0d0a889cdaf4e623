// Stand-in for the host's API: one load case (or combination) of a load combination, with its factor.
namespace Autodesk.Revit.DB.Structure
{
    public class LoadComponent
    {
        public LoadComponent(ElementId loadCaseOrCombinationId, double factor)
        {
            LoadCaseOrCombinationId = loadCaseOrCombinationId;
            Factor = factor;
        }

        public ElementId LoadCaseOrCombinationId { get; set; }
        public double Factor { get; set; }
    }
}
