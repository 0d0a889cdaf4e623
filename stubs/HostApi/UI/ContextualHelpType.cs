// Stand-in for the host's API: what a contextual help link points at.
namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType
    {
        None,
        Url,
        ContextId,
        ChmFile,
        Topic,
    }
}
