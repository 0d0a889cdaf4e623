// Stand-in for the host's API: how geometry that an add-in adds to an element is used.
namespace Autodesk.Revit.DB
{
    [System.Flags]
    public enum ExternallyTaggedNonBRepUsage
    {
        None = 0,
        Visible = 1,
        Selectable = 2,
    }
}
