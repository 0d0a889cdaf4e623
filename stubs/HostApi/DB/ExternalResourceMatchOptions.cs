// Stand-in for the host's API: what a browse of an external resource server asks for.
namespace Autodesk.Revit.DB
{
    public class ExternalResourceMatchOptions
    {
        public ExternalResourceMatchOptions(ExternalResourceType resourceType) { ResourceType = resourceType; }

        public ExternalResourceType ResourceType { get; }
    }
}
