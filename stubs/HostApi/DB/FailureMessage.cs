// Stand-in for the host's API: FailureMessage, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class FailureMessage
    {
        public FailureMessage() { }
        public FailureMessage(global::Autodesk.Revit.DB.FailureDefinitionId p0) { }
        public void SetFailingElement(global::Autodesk.Revit.DB.ElementId p0) { }
    }
}
