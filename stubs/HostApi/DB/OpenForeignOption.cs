// Stand-in for the host's API: whether a model of another product opens.
namespace Autodesk.Revit.DB
{
    public enum OpenForeignOption
    {
        Prompt,
        Open,
        DoNotOpen,
    }
}
