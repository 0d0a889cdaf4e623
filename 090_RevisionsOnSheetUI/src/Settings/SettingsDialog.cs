/*
 * Provides the base window for the revisions-on-sheet settings dialog: building it with a document
 * hands that document's application to the analytics singleton, and the help override opens
 * contextual help, then records a help-accessed analytics event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;

namespace RevisionsOnSheetUI.Settings
{
    public class SettingsDialog : Autodesk.UI.Windows.ChildWindow
    {
        public SettingsDialog()
        {
        }

        public SettingsDialog(Document doc)
        {
            // Only this constructor registers the application; the parameterless one leaves
            // analytics untouched.
            RevisionsOnSheetUIAnalytics.Instance.setApplication(doc.Application);
        }

        protected override bool OnContextHelp()
        {
            var ch = new ContextualHelp(ContextualHelpType.ContextId, "EXLINK_REV_CLOUD_SPECIFY");
            ch.Launch();

            Dictionary<string, string> helpAttrs = new Dictionary<string, string>();
            helpAttrs.Add("Rvt.Attr.HelpAccessed", "Revisions on Sheet Help Accessed");
            RevisionsOnSheetUIAnalytics.Instance.collectADPData(helpAttrs);
            return true;
        }
    }
}
