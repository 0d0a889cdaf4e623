/*
 * Lets Revit's external parameter service open an embedded browser dialog where the user picks or
 * manages shared parameters. Both selection entry points hand selectParameter a factory that
 * builds an EditParametersWindow with their own arguments. selectParameter then loops: it builds a
 * fresh window, logs in if needed, shows it modally, and converts the window's chosen
 * ParameterClosure items into ForgeSchemaClosure values. ManageParameters uses the same factory
 * pattern but only shows the dialog. The only shared state is the host window handle, which
 * becomes the owner of every dialog.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using System.Windows.Automation;
using UnifiedParameters.Helpers;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace UnifiedParameters.Interop
{
    class ExternalParameterServer : IExternalParameterServer
    {
        /// <summary>
        /// Native handle of the host main window, set once in the constructor and passed as parent
        /// to every EditParametersWindow created here.
        /// </summary>
        private IntPtr mainWindowHandle;

        public ExternalParameterServer(IntPtr mainWindowHandle)
        {
            this.mainWindowHandle = mainWindowHandle;
        }

        /// <summary>
        /// Returns the same fixed id on every call, so the service sees one stable server identity.
        /// </summary>
        public Guid GetServerId()
        {
            return new Guid("5E2522DE-E9F0-44DD-8EA3-C9B80609ADCE");
        }

        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.ExternalParameterService;
        }

        public string GetName()
        {
            return "ExternalParameterServer";
        }

        public string GetVendorId()
        {
            return "JALRANIX";
        }

        public string GetDescription()
        {
            return "Import selected shared parameters.";
        }

        /// <summary>
        /// Each pass of the loop calls the factory for a new window, because a WPF window that has
        /// closed cannot be shown again. The loop repeats only after a Revit ArgumentException, so
        /// the user can choose again.
        /// </summary>
        private ParameterSelectionResult selectParameter(Func<Views.EditParametersWindow> makeBrowserDlg)
        {
            while (true)
            {
                Views.EditParametersWindow dlg = makeBrowserDlg();
                // Gives UI automation a fixed id for finding the dialog.
                dlg.SetValue(AutomationProperties.AutomationIdProperty, "EditParametersWindow");

                // Login is checked after the window is built but before it is shown. A failed
                // login leaves the loop and yields the empty result.
                if (!Utility.loginIfNeeded())
                {
                    break;
                }

                bool? DialogResult = dlg.ShowDialog();

                // A null or false dialog result, as from closing or cancelling, also leaves the
                // loop with the empty result.
                if (!DialogResult.GetValueOrDefault())
                {
                    break;
                }

                try
                {
                    List<ForgeSchemaClosure> closuresList = new List<ForgeSchemaClosure>();

                    // An empty selection still returns a result built from an empty list, unlike
                    // the no-argument result returned after cancel or failed login.
                    List<ParameterClosure> list = dlg.GetParametersToAddToProject();
                    if (list.Count > 0)
                    {
                        foreach (ParameterClosure closure in list)
                        {
                            // Copies every closure field one to one into the schema closure the
                            // service expects.
                            ForgeSchemaClosure parametersClosure = new ForgeSchemaClosure(
                        closure.TypeId,
                        closure.Schema, closure.Dependencies,
                        closure.CategoryBindings,
                        closure.GroupId,
                        closure.IsInstance,
                        closure.IsHidden);

                            closuresList.Add(parametersClosure);
                        }
                    }

                    return new ParameterSelectionResult(closuresList);

                }
                catch (Autodesk.Revit.Exceptions.ArgumentException exc)
                {
                    // Reached when reading the selection or building a closure throws. The message
                    // is shown in a task dialog titled like the window, then the loop opens a new
                    // dialog.
                    var warningDialog = new TaskDialog(Properties.Resources.String_Revit_EditParametersWindowTitle);
                    warningDialog.TitleAutoPrefix = false;
                    warningDialog.MainContent = exc.Message;
                    warningDialog.Show();
                }
            }
            // Reached only after a failed login or a cancelled dialog.
            return new ParameterSelectionResult();
        }

        /// <summary>
        /// Shows the dialog only when login succeeds. Its result is ignored and nothing is
        /// returned.
        /// </summary>
        private void manageParameters(Func<Views.EditParametersWindow> makeBrowserDlg)
        {
            Views.EditParametersWindow dlg = makeBrowserDlg();
            dlg.SetValue(AutomationProperties.AutomationIdProperty, "EditParametersWindow");
            if (Utility.loginIfNeeded())
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Limits the dialog to parameters of one required data type.
        /// </summary>
        public ParameterSelectionResult SelectParameterWithDataType(
            Autodesk.Revit.DB.Document doc,
            ForgeTypeId requiredDataType,
            Autodesk.Revit.DB.ProjectParameterAccess projectParameters,
            IList<string> paramNames,
            bool requireCategoryBinding)
        {
            return selectParameter(() => new Views.EditParametersWindow(
                    mainWindowHandle,
                    doc,
                    requiredDataType,
                    projectParameters,
                    paramNames,
                    requireCategoryBinding));
        }

        /// <summary>
        /// Uses the window overload that excludes a list of data types. Otherwise it matches
        /// SelectParameterWithDataType.
        /// </summary>
        public ParameterSelectionResult SelectParameterProhibitingDataTypes(
             Autodesk.Revit.DB.Document doc,
             IList<ForgeTypeId> prohibitedDataTypes,
             Autodesk.Revit.DB.ProjectParameterAccess projectParameters,
             IList<string> paramNames,
             bool requireCategoryBinding)
        {
            return selectParameter(() => new Views.EditParametersWindow(
                    mainWindowHandle,
                    doc,
                    prohibitedDataTypes,
                    projectParameters,
                    paramNames,
                    requireCategoryBinding));
        }

        public void ManageParameters(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ProjectParameterAccess projectParameters)
        {
            manageParameters(() => new Views.EditParametersWindow(
                mainWindowHandle,
                doc,
                projectParameters));
        }
    }
}
