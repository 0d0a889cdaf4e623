/*
 * Shows errors and information as Revit task dialogs and records them in the Revit journal, both
 * bound to one project document. With a null document, both methods do nothing. ManageError
 * flattens an exception and its inner chain into one text and writes that full text to the
 * journal. The dialog shows a shorter message chosen by matching HTTP-style error texts.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Autodesk.LCASUIClient
{
    public class MessagesHelper
    {
        /// <summary>
        /// These texts are matched as substrings anywhere in the flattened exception chain, not
        /// against status codes.
        /// </summary>
        public const string CST_EXC_BAD_GATEWAY = "Bad Gateway";
        public const string CST_EXC_NOT_FOUND = "404 (Not Found)";
        public const string CST_EXC_BAD_REQUEST = "BadRequest";
        public const string CST_EXC_BAD_REQUEST2 = "400 (Bad Request)";
        private Document _document;

        public MessagesHelper(Document document)
        {
            _document = document;
        }

        private string ComposeMessageFromException(Exception ex, string inputMessage)
        {
            if (ex.InnerException != null)
            {
                // Recurses through inner exceptions, appending each message. An outer 'A' with
                // inner 'B' and innermost 'C' gives "Error: 'A', inner Exception: 'B', inner
                // Exception: 'C'".
                return ComposeMessageFromException(ex.InnerException, $"{inputMessage}, inner Exception: \'{ex.InnerException.Message}\'");
            }
            else
                return inputMessage;
        }

        public void ManageError(Exception ex)
        {
            if (_document != null)
            {
                string errorMessage = ComposeMessageFromException(ex, $"Error: \'{ex.Message}\'");

                string dialogMessage = errorMessage;

                // Not-found or bad-request texts replace the dialog text with a contact-support
                // note that quotes only the outer message. The journal still gets the full chain.
                if (errorMessage.Contains(CST_EXC_NOT_FOUND) ||
                    errorMessage.Contains(CST_EXC_BAD_REQUEST) ||
                    errorMessage.Contains(CST_EXC_BAD_REQUEST2))
                    dialogMessage = Resources.Dialogs.ContactSupport + ", mentioning that this Exception happened: (" + ex.Message + ")";

                // Checked last, so a bad-gateway text wins over the support note when both match.
                if (errorMessage.Contains(CST_EXC_BAD_GATEWAY))
                    dialogMessage = Resources.Dialogs.ServiceIsBusyTryAgainLater ?? "";

                TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                taskDialog.MainContent = string.Format(Resources.Dialogs.LoadCombinationsErrorMessage, dialogMessage);
                taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                taskDialog.DefaultButton = TaskDialogResult.Close;
                if (_document.Application != null)
                    _document.Application.WriteJournalComment(string.Format(Autodesk.LCASUIClient.Resources.Dialogs.LCASUIErrorMessage, _document.ProjectInformation.Name, errorMessage), true);
                taskDialog.Show();
            }
        }

        public void ManageInfo(string message)
        {
            if (_document != null)
            {
                TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                taskDialog.Title = Resources.Dialogs.LoadCombinationsServiceTitle;
                taskDialog.MainContent = message ?? "";
                taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                taskDialog.DefaultButton = TaskDialogResult.Close;

                // The info journal entry also carries the project's CreationGUID alongside the
                // project name.
                _document.Application.WriteJournalComment(string.Format(Resources.Dialogs.LoadCombinationsInfoMessage, _document.ProjectInformation.Name, _document.CreationGUID, message), true);
                taskDialog.Show();
            }
        }        
    }
}
