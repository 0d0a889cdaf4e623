using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using System.Windows;
using System.Windows.Controls;

namespace BendingDetailsUI.Dialog
{
    /// <summary>
    /// Settings dialog
    /// </summary>
    public class SettingsDialog: ChildWindow
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public SettingsDialog()
        { }

        /// <summary>
        /// constructor taking the active document
        /// </summary>
        public SettingsDialog(Document doc)
        { }

        /// <summary>
        /// Returning true reports that context help was handled here, after launching the dialog's
        /// own CHM help topic.
        /// </summary>
        protected override bool OnContextHelp()
        {
            // The topic key must match an entry in the CHM help file.
            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.ChmFile, "HBendingDetailsUI_Settings_Dialog");
            contextHelp.Launch();
            return true;
        }
    }
}
