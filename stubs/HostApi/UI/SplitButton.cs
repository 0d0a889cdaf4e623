// Stand-in for the host's API: a split button, whose drop-down holds push buttons.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class SplitButton : PushButton
    {
        private readonly List<PushButton> m_items = new List<PushButton>();

        internal SplitButton(SplitButtonData data) : base(data) { }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData);
            m_items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems() => m_items;
    }
}
