// Stand-in for the host's API: a panel of an add-in's buttons on the host's ribbon.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Keeps an add-in's ribbon items in creation order; AddItem wraps each item's data in a
    /// matching item type.
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> m_items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public bool HasSlideOut { get; private set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = itemData is SplitButtonData split ? new SplitButton(split)
                : itemData is ButtonData button ? new PushButton(button)
                : new RibbonItem(itemData);
            m_items.Add(item);
            return item;
        }

        public void AddSlideOut() => HasSlideOut = true;

        public IList<RibbonItem> GetItems() => m_items;
    }
}
