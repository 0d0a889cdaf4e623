// Stand-in for the host's API: which worksets a new central model opens by default.
namespace Autodesk.Revit.DB
{
    public enum SimpleWorksetConfiguration
    {
        AllEditable,
        AllWorksets,
        LastViewed,
        AskUserToSpecify,
    }
}
