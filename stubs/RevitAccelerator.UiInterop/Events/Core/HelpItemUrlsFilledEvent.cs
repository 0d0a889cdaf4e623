// Stand-in for the accelerator's UI interop library: the help pages of the items the UI asked for, by item key.
using System;
using System.Collections.Generic;
using RevitAccelerator.UiInterop.Eventing;

namespace RevitAccelerator.UiInterop.Events.Core
{
    public class HelpItemUrlsFilledEvent : PacEvent
    {
        public Dictionary<string, Uri> ItemUris { get; set; } = new Dictionary<string, Uri>();
    }
}
