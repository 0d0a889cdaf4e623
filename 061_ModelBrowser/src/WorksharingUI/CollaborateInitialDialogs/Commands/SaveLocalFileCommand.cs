/*
 * Makes sure the active document is saved before collaboration starts. CanExecute reports whether
 * saving is still needed: the document was never saved or has changes. Execute asks the user
 * first, then runs Save As for a never-saved document, synchronizes a central model, or does a
 * plain save. ShowCollaborateCommand checks CanExecute afterwards to learn whether the save took
 * place.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using ModelBrowser.ExternalEvents;
using EventArgs = System.EventArgs;

namespace ModelBrowser.WorksharingUI.CollaborateInitialDialogs.Commands
{
    public class SaveLocalFileCommand : System.Windows.Input.ICommand
    {
        private UIApplication _revitUIApplication;

        public SaveLocalFileCommand(UIApplication revitUIApplication)
        {
            _revitUIApplication = revitUIApplication;
        }

        /// <summary>
        /// A saved, unmodified document gives false, so Execute does nothing and callers take the
        /// save as done.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _revitUIApplication != null &&
                   this._revitUIApplication.ActiveUIDocument.Document != null &&
                   (Utils.DocumentWasNeverSaved(this._revitUIApplication.ActiveUIDocument.Document) ||
                    this._revitUIApplication.ActiveUIDocument.Document.IsModified);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // This re-check keeps a saved, unchanged document from showing the prompt.
            if (this.CanExecute(parameter))
            {
                // If the user declines, nothing is saved and CanExecute stays true.
                if (!showModelNotSavedDialog())
                    return;

                Document doc = this._revitUIApplication.ActiveUIDocument.Document;

                try
                {
                    // Never-saved takes precedence over modified. Save As shows the Revit dialog,
                    // with a warning before an existing file is overwritten.
                    if (Utils.DocumentWasNeverSaved(doc))
                    {
                        UISaveAsOptions options = new UISaveAsOptions();
                        options.ShowOverwriteWarning = true;
                        this._revitUIApplication.ActiveUIDocument.SaveAs(options);
                    }
                    else if (doc.IsModified)
                    {
                        // A central model is synchronized with a fixed comment rather than saved
                        // locally.
                        if (doc.IsCentralModel)
                        {
                            TransactWithCentralOptions twco = new TransactWithCentralOptions();
                            SynchronizeWithCentralOptions swco = new SynchronizeWithCentralOptions();
                            swco.Comment = "Synchronized before starting Collaboration Initiation.";
                            doc.SynchronizeWithCentral(twco, swco);
                        }
                        else
                        {
                            doc.Save();
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException ex)
                {
                    // A cancellation exception ends the save silently; any other Revit application
                    // exception is reported in a dialog. Exceptions outside the Revit exception
                    // hierarchy propagate.
                    bool isCanceled = ex is Autodesk.Revit.Exceptions.OperationCanceledException;
                    if (!isCanceled)
                    {
                        showModelCannotBeSaved(ex, doc);
                    }
                }
            }
        }

        /// <summary>
        /// The event is raised only while CanExecute is true, so listeners are not told when it
        /// turns false.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecute(null))
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// True only for the first command link; the second link, the cancel button or closing the
        /// dialog gives false.
        /// </summary>
        private static bool showModelNotSavedDialog()
        {
            string title = CollaborateUIRes.CollaborateWindowTitle + " - "+
                           CollaborateUIRes.ModelNotSavedTitle;
            TaskDialog dialog = new TaskDialog(title);
            dialog.TitleAutoPrefix = false;
            dialog.MainInstruction = CollaborateUIRes.ModelNotSavedMessage;
            dialog.MainContent = "";
            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, CollaborateUIRes.SaveModelAndContinue);
            dialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, CollaborateUIRes.DontSaveModelAndCancel);
            TaskDialogResult tResult = dialog.Show();
            if (TaskDialogResult.CommandLink1 == tResult)
            {
                //click Save the model and Continue button
                return true;
            }
            //click Don't save the model and cancel / the cancel button/ close the dialog by click the close x button
            return false;
        }

        /// <summary>
        /// The read-only message appears only for an InvalidOperationException on a read-only file.
        /// Any other failure shows a generic message and journals the inner exception's message, or
        /// the exception's own message when there is none.
        /// </summary>
        private void showModelCannotBeSaved(Autodesk.Revit.Exceptions.ApplicationException ex, Document doc)
        {
            TaskDialog dialog = new TaskDialog(CollaborateUIRes.ModelFileIsReadonlyTitle);
            //If file readonly or access denied
            if ((ex is Autodesk.Revit.Exceptions.InvalidOperationException) && (doc.IsReadOnlyFile))
            {
                dialog.MainInstruction = CollaborateUIRes.ModelFileIsReadonlyMessage;
            }
            else
            {
                dialog.MainInstruction = CollaborateUIRes.OperationCouldNotBeCompleted;
                JournalUtils.JournalInitializationStatus("SaveLocalFileCommand.showModelCannotBeSaved",
                    ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
            dialog.MainContent = "";
            dialog.Show();
        }
    }
}
