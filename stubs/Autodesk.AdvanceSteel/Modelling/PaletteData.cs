// Stand-in for the steel modelling library: the connection palette file (its XML form): resource libraries, categories and the joints' folder.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class PaletteData
    {
        public string ResourceDll { get; set; } = string.Empty;
        public string PreviewResourceDll { get; set; } = string.Empty;
        public string SteelConnectionsPath { get; set; } = string.Empty;
        public List<PaletteCategory> Categories { get; set; } = new List<PaletteCategory>();
    }
}
