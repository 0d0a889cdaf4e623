// Stand-in for the host's API: the items an add-in adds to the view's context menu.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class ContextMenu
    {
        /// <summary>Stand-in plumbing: the items added, in order.</summary>
        public List<CommandMenuItem> Items { get; } = new List<CommandMenuItem>();

        public void AddItem(CommandMenuItem item) => Items.Add(item);
    }
}
