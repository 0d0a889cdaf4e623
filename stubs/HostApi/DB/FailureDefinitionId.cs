// Stand-in for the host's API: FailureDefinitionId, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class FailureDefinitionId
    {
        public FailureDefinitionId() { }
        public FailureDefinitionId(global::System.Guid p0) { }
        public dynamic Guid { get; set; }
    }
}
