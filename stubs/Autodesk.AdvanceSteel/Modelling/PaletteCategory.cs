// Stand-in for the steel modelling library: a category of the connection palette, its name, image and connection types.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class PaletteCategory
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public List<PaletteItem> Items { get; set; } = new List<PaletteItem>();
    }
}
