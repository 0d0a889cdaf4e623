// Stand-in for the host's API: how a command's journal data is kept.
namespace Autodesk.Revit.Attributes
{
    public enum JournalingMode
    {
        UsingCommandData = 0,
        NoCommandData = 1,
    }
}
