// Stand-in for the host's API: the language a macro module is written in.
namespace Autodesk.Revit.DB.Macros
{
    public enum MacroLanguageType
    {
        CS = 0,
    }
}
