// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.PaletteData, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class PaletteData
    {
        public string ResourceDll { get; set; }
        public string PreviewResourceDll { get; set; }
        public global::System.Collections.Generic.IEnumerable<global::Autodesk.AdvanceSteel.Modelling.PaletteCategory> Categories { get; set; }
        public string SteelConnectionsPath { get; set; }
    }
}
