// Stand-in for the host's UI framework: the host's ribbon, which refreshes the panels of the providers of its last
// active context (the availability of their commands), as an add-in asks when the selection's state changed.
using System.Collections.Generic;

namespace UIFramework
{
    public class RevitRibbonControl
    {
        public static RevitRibbonControl RibbonControl { get; } = new RevitRibbonControl();

        public RibbonContext LastActiveContext { get; } = new RibbonContext();

        public void updateProviderPanels(IList<string> providerIds)
        {
            UpdatedProviderPanels = new List<string>(providerIds);
            System.Console.WriteLine($"[Ribbon] panels updated of: {string.Join(", ", providerIds)}");
        }

        /// <summary>Stand-in plumbing: the providers whose panels were refreshed last.</summary>
        public IList<string> UpdatedProviderPanels { get; private set; } = new List<string>();
    }
}
