// Stand-in for the host's API: the host's check of a new macro module's name.
namespace Autodesk.Revit.DB.Macros
{
    public enum UserInputStatus
    {
        OK,
        NameTooLong,
        DuplicatedName,
        InvalidIdentifier,
    }
}
