/*
 * Copies the help item URIs from a HelpItemUrlsFilledEvent into the shared PacHelp.ItemLinks map
 * on the UI thread. Existing keys are overwritten and new keys are added, so the latest event
 * wins.
 */
using System;
using RevitAccelerator.UI.Helping;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.EventsHandling.EventHandlers
{
    public class HelpItemUrlsFilledEventHandler : MainThreadPacEventHandler
    {
        public override Type PacEventType => typeof(HelpItemUrlsFilledEvent);

        protected override void HandleInMainThread(PacEvent evnt)
        {
            var r = evnt as HelpItemUrlsFilledEvent;
            if (r == null) return;

            foreach (var pair in r.ItemUris)
            {
                PacHelp.ItemLinks[pair.Key] = pair.Value;
            }
        }
    }
}
