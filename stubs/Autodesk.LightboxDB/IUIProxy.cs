// Stand-in for the coordination-model change library: what the library asks of the add-in's user interface: to show
// a finished changes calculation, run an element's rule scripts, run the changes requests waiting for access.
using Autodesk.Revit.DB;

namespace Autodesk.LightboxDB
{
    public interface IUIProxy
    {
        void ChangesCalculationFinished(Document doc);
        void ExecuteDynamoScripts(Document doc, ElementId localElemId);
        void ExecuteAllChangesRequests(Document doc);
    }
}
