// Stand-in for the host's API: SteelModelFlavour, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelModelFlavour
    {
        public static global::Autodesk.Revit.DB.Steel.SteelModelFlavour Ast2Ext { get; set; }
        public static global::Autodesk.Revit.DB.Steel.SteelModelFlavour kLocalDbFile { get; set; }
        public static global::Autodesk.Revit.DB.Steel.SteelModelFlavour Master { get; set; }
        public static global::Autodesk.Revit.DB.Steel.SteelModelFlavour Workset { get; set; }
    }
}
