// Stand-in for the host's API: the circumstances of one load of an external resource.
namespace Autodesk.Revit.DB
{
    public class ExternalResourceLoadContext
    {
        public ExternalResourceLoadContext(LoadOperationType loadOperationType) { LoadOperationType = loadOperationType; }

        public LoadOperationType LoadOperationType { get; }
    }
}
