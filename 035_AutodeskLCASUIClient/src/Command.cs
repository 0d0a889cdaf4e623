/*
 * Opens the load-combination input window inside Revit for one project document. The external
 * command and the ribbon call each capture the application and then hand off to
 * ShowLoadCaseWPFApp. That method refuses a missing document and checks for a signed-in user. When
 * one is signed in, it builds a service caller whose job-result callback is
 * Helper.LoadCombinationsReady. It then shows the page modally over the Revit main window. The
 * page receives this command so it can later call StartCloseLCASInputPage.
 */
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System;
using System.Windows.Interop;

namespace Autodesk.LCASUIClient
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class Command : IExternalCommand
    {
        // Kept as an object: the page is a WPF window, and a runtime without WPF could not load this class otherwise.
        private object m_lcasPage;
        private LCASInputDataPage lcasPage { get => (LCASInputDataPage)m_lcasPage; set => m_lcasPage = value; }
        private Autodesk.Revit.DB.Document _revitDoc;
        private UiStateService _uiStateService;
        private Autodesk.Revit.ApplicationServices.Application _application;
        private MessagesHelper _messagesHelper;
        private LCASServiceCaller _serviceCaller;
        private bool _userLogged;
        private Settings1 _settings1 = new Settings1();

        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            _application = commandData.Application.Application;
            var uiapp = Main.GetUIControlledApplication();

            return ShowLoadCaseWPFApp(uiapp, commandData.Application?.ActiveUIDocument?.Document);

        }
        public Result ExecuteFromRibbon(Autodesk.Revit.DB.Document document)
        {
            _application = document?.Application;
            var uiapp = Main.GetUIControlledApplication();

            return ShowLoadCaseWPFApp(uiapp, document);
        }

        public bool UserLogged
        {
            get { return _userLogged; }
        }

        public Result ShowLoadCaseWPFApp(UIControlledApplication app, Autodesk.Revit.DB.Document document)
        {
            if (document == null)
            {
                TaskDialog taskDialog = new TaskDialog(Autodesk.LCASUIClient.Resources.Dialogs.LoadCombinationsTitle);
                taskDialog.Title = Autodesk.LCASUIClient.Resources.Dialogs.LCASCallTitle;
                taskDialog.MainContent = Autodesk.LCASUIClient.Resources.Dialogs.ProjectNotSet;
                taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                taskDialog.DefaultButton = TaskDialogResult.Close;
                taskDialog.Id = "HDialog_StructuralAnalysis_LoadCombinationsDlg";
                var taskDialogResult2 = taskDialog.Show();

                // Without an active document nothing is opened, and Revit is told the command was
                // cancelled.
                return Result.Cancelled;
            }

            _revitDoc = document;

            try
            {
                RevitWebServices webServices = new RevitWebServices();

                // A user counts as signed in only when both the access token and the user id are
                // non-empty. Otherwise no service caller is built and the page opens without one.
                if (!string.IsNullOrEmpty(webServices.GetAccessToken()) && !string.IsNullOrEmpty(webServices.GetUserId()))
                {
                    _userLogged = true;
                }

                if (_userLogged)
                {
                    Helper helper = new Helper(_revitDoc);
                    _messagesHelper = new MessagesHelper(_revitDoc);
                    // The caller gets Helper.LoadCombinationsReady as its job-result callback and
                    // SetStorageField so it can persist the job id in the project.
                    _serviceCaller = new LCASServiceCaller(_revitDoc, _messagesHelper, helper.LoadCombinationsReady, ExtensibleStorageHelper.SetStorageField);
                }

                _uiStateService = new UiStateService();
                lcasPage = new LCASInputDataPage(app.ControlledApplication, document, this, _uiStateService);
                if (_userLogged)
                {
                    // Linking the page back into the caller lets LoadCombinationsReady report
                    // progress on the page instead of showing its own dialogs.
                    _serviceCaller.LcasPage = lcasPage;
                }

                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(lcasPage);
                // Making Revit's main window the owner keeps the page tied to Revit. ShowDialog
                // then blocks this command until the page closes.
                windowInteropHelper.Owner = app.MainWindowHandle;

                lcasPage.ShowInTaskbar = false;
                lcasPage.ResizeMode = System.Windows.ResizeMode.CanResize;
                lcasPage.ShowDialog();
            }
            catch (Exception ex)
            {
                (_messagesHelper ?? new MessagesHelper(_revitDoc)).ManageError(new Exception(Resources.Dialogs.ErrorGettingTheRoutine, ex));
                // Errors are reported through the existing messages helper, or a new one for the
                // document, and the command still returns success to Revit.
                return Result.Succeeded;
            }
            return Result.Succeeded;

        }

        public void StartCloseLCASInputPage()
        {
            lcasPage.Close();
            // CloseCalled is read by Helper.LoadCombinationsReady, which stops polling and skips
            // registering combinations once it is set.
            lcasPage.CloseCalled = true;
        }
    }
}
