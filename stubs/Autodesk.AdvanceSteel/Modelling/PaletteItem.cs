// Stand-in for the steel modelling library: a connection type of the palette: its command, host type id and category, images, and the input points it asks for.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class PaletteItem
    {
        public Guid TypeId { get; set; }
        public string Command { get; set; }
        public string Description { get; set; }
        /// <summary>The host category of the connection's elements, as the number the host gives it.</summary>
        public long RvtCategory { get; set; }
        public List<string> Images { get; set; } = new List<string>();
        public List<string> PreviewImages { get; set; } = new List<string>();
        public List<InputPointInfo> InputPointsInfo { get; set; } = new List<InputPointInfo>();
        public bool HasCodeCheckEngine { get; set; }
        public string CategoryName { get; set; }
        public string CategoryImage { get; set; }

        public long GetRvtCategory() => RvtCategory;
    }
}
