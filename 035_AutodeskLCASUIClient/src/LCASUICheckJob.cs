/*
 * Revit command that fetches the job recorded in the active document once and passes it to the
 * load-combinations callback. It stops with a dialog when no project is open or when no access
 * token or user id is available. It then loads extensible storage from the document and reads the
 * stored job id; an empty id shows a message naming the document's file, and any exception is
 * reported through MessagesHelper and makes the command return Failed.
 */
using System.IO;
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.LCASUIClient.Serialization.Responses;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// External command
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class LCASUICheckJob : IExternalCommand
    {
        private Document _revitDoc;
        private MessagesHelper _messagesHelper;

        private Settings1 _settings1 = new Settings1();

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Both the UI document and its document must exist, since the job id is read from the
            // active document's storage.
            if (commandData.Application.ActiveUIDocument == null || commandData.Application.ActiveUIDocument.Document == null)
            {
                var td = new Autodesk.Revit.UI.TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                td.Title = Resources.Dialogs.LCASResponseTitle;
                td.MainContent = Resources.Dialogs.ProjectShouldBeSet;
                td.CommonButtons = TaskDialogCommonButtons.Close;
                td.DefaultButton = TaskDialogResult.Close;
                td.Show();
                return Result.Cancelled;
            }

            var webServices = new RevitWebServices();

            // Either an empty access token or an empty user id cancels the command before any
            // service call is made.
            if (string.IsNullOrEmpty(webServices.GetAccessToken()) || string.IsNullOrEmpty(webServices.GetUserId()))
            {
                var td = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                td.Title = Resources.Dialogs.LCASCallTitle;
                td.MainContent = Resources.Dialogs.UserNotSignedIn;
                td.CommonButtons = TaskDialogCommonButtons.Close;
                td.DefaultButton = TaskDialogResult.Close;
                var result = td.Show();
                return Result.Cancelled;
            }

            _revitDoc = commandData.Application.ActiveUIDocument.Document;
            _messagesHelper = new MessagesHelper(_revitDoc);

            try
            {
                var helper = new Helper(_revitDoc);

                // The callback and storage writer are passed in, but this command calls GetJob
                // directly rather than starting a poll.
                var callService = new LCASServiceCaller(_revitDoc, _messagesHelper, helper.LoadCombinationsReady, ExtensibleStorageHelper.SetStorageField);

                // GetStorageField takes no document, so storage is loaded from the active document
                // first.
                ExtensibleStorageHelper.ReadfromStorage(_revitDoc);
                var jobId = ExtensibleStorageHelper.GetStorageField(StorageFields.JobId);

                if (!string.IsNullOrEmpty(jobId))
                {
                    var job = callService.GetJob(jobId);
                    // The job is null when no token could be obtained and is passed on as is, with
                    // false as the last argument as in the polling path.
                    helper.LoadCombinationsReady(job, _revitDoc, callService, false);
                }
                else
                {
                    var td = new Autodesk.Revit.UI.TaskDialog("Load Combinations");
                    td.Title = Resources.Dialogs.LCASResponseTitle;
                    td.MainContent = string.Format(Resources.Dialogs.NoLoadCombinationsCallWasMadeMessage, Path.GetFileName(_revitDoc.Title));
                    td.CommonButtons = TaskDialogCommonButtons.Close;
                    td.DefaultButton = TaskDialogResult.Close;
                    td.Show();
                }

                return Result.Succeeded;
            }
            catch (System.Exception exc)
            {
                _messagesHelper.ManageError(exc);
                return Result.Failed;
            }
        }
    }
}
