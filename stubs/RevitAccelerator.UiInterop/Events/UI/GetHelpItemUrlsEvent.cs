// Stand-in for the accelerator's UI interop library: the UI asks the core for the help pages of its items.
using System.Collections.Generic;
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.UI
{
    public class GetHelpItemUrlsEvent : PacEvent
    {
        public List<string> ItemGuids { get; set; }
    }
}
