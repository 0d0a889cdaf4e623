// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PaletteCategory, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PaletteCategory
    {
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.Revit.DB.PaletteItem> Items { get; set; }
        public dynamic Name { get; set; }
        public dynamic Image { get; set; }
    }
}
