// Stand-in for the host's API: the operations a server adds for a kind of resource (none are added here).
namespace Autodesk.Revit.DB
{
    public class ExternalResourceServerExtensions
    {
    }
}
