// Stand-in for the host's API: the name and language of a macro module to add.
namespace Autodesk.Revit.DB.Macros
{
    public class ModuleSettings
    {
        public ModuleSettings(string name, MacroLanguageType language)
        {
            Name = name;
            Language = language;
        }

        public string Name { get; }
        public MacroLanguageType Language { get; }
    }
}
