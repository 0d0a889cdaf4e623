// Stand-in for the host's API: the user's double-click options.
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public class DoubleClickOptions
    {
        private static readonly DoubleClickOptions s_options = new DoubleClickOptions();
        private readonly Dictionary<DoubleClickTarget, DoubleClickAction> m_actions = new Dictionary<DoubleClickTarget, DoubleClickAction>();

        public static DoubleClickOptions GetDoubleClickOptions() => s_options;

        /// <summary>Edit unless the user chose another action.</summary>
        public DoubleClickAction GetAction(DoubleClickTarget target) => m_actions.TryGetValue(target, out var action) ? action : DoubleClickAction.Edit;

        public void SetAction(DoubleClickTarget target, DoubleClickAction action) => m_actions[target] = action;
    }
}
