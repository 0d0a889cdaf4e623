// Stand-in for the host's API: the languages a model file can be saved in (the host's file-reading library).
namespace Autodesk.Revit.IO
{
    public enum Language
    {
        Unknown = -1,
        English_USA = 0,
        German,
        Spanish,
        French,
        Italian,
        Dutch,
        Chinese_Simplified,
        Chinese_Traditional,
        Japanese,
        Korean,
        Russian,
        Czech,
        Polish,
        Hungarian,
        Brazilian_Portuguese,
        English_GB,
    }
}
