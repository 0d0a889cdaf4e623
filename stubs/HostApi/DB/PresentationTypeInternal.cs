// Stand-in for the host's API: how a direct shape presents itself to the user (host-internal).
namespace Autodesk.Revit.DB
{
    public enum PresentationTypeInternal
    {
        Default,
        AScDoNotUse
    }
}
