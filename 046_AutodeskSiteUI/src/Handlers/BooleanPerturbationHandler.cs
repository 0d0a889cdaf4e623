/*
 * Opens the Boolean perturbation settings dialog when the bound Revit command runs. It first
 * checks that an application, an active UI document and a document all exist.
 */
using Autodesk.Revit.UI;
using Autodesk.SiteUI.UI;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Autodesk.SiteUI.Handlers
{
    public class BooleanPerturbationHandler : BaseCommandHandler
    {
        /// <summary>
        /// Command id passed to the base class; Register binds to the Revit command with this name.
        /// </summary>
        public static readonly string CMD_ID = "ID_SITE_BOOLEAN_PERTURBATION_UI";

        public BooleanPerturbationHandler() : base(CMD_ID)
        {
        }

        protected override void ExecuteCommand(UIApplication uiApp)
        {
            if (uiApp == null)
            {
                return;
            }

            if (uiApp.ActiveUIDocument == null)
            {
                return;
            }

            Autodesk.Revit.DB.Document document = uiApp.ActiveUIDocument.Document;
            if (document == null)
            {
                return;
            }

            // Declared outside the try so the finally block can reach a dialog created before a
            // failure.
            BooleanPerturbationSetting? booleanPerturbationSetting = null;

            try
            {
                booleanPerturbationSetting = new BooleanPerturbationSetting(uiApp, document);
                booleanPerturbationSetting.ShowDialog();
            }
            catch           
            {
                // Any failure while building or showing the dialog is reported to the user instead
                // of propagating into Revit.
                ErrorMessageBox.Show(global::SiteUI.Properties.Resources1.String_ErrorOpeningDialog);
            }
            finally
            {
                // Ensures the dialog does not stay open when an exception was thrown while it was
                // in use.
                if (booleanPerturbationSetting != null && booleanPerturbationSetting.IsVisible)
                {
                    booleanPerturbationSetting.Close();
                }
            }
        }
    }
}
