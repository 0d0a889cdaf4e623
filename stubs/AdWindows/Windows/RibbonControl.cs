// Stand-in for the maker's ribbon library: the ribbon, a list of items found by id.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        /// <summary>Stand-in plumbing: the ribbon's items; the host adds its own buttons as it starts.</summary>
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        /// <summary>The item of this id; null when none. The stand-in has one tab, so the active tab holds every item.</summary>
        public RibbonItem FindItem(string itemId, bool searchActiveTabOnly) => Items.FirstOrDefault(item => item.Id == itemId);
    }
}
