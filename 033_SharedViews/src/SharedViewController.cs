/*
 * Drives the creation of a shared view from the active Revit view. startCollaborationHandler runs
 * on the frame's dispatcher; it checks the document, the view, the save state, server files and
 * any running extractor, then asks for a name. On OK, ShareViews builds a pipeline: copy the
 * document's data, extract the selected view, package a collaboration file, then record the file
 * in the UploadSession and start the upload through the frame. A NotificationHelper created for
 * each pipeline reports progress and errors, and HostObject.uploadCompleted later uses the same
 * helper and session. MainFrame and UIApp must be set before any of this runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AddInJournalClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using UserInterfaceUtility.Framework.Processes;
using System.Diagnostics;

namespace SharedViews
{
    /// <summary>
    /// The frame's upload and HostObject read the state this class leaves behind
    /// (NotificationHelper and the filled UploadSession).
    /// </summary>
    public class SharedViewController
    {
        /// <summary>
        /// ShareViews quietly does nothing while this or its active document is null.
        /// </summary>
        public UIApplication UIApp { get; internal set; }

        // Kept as an object: the panel is a WPF page, and a runtime without WPF could not load this class otherwise.
        private object m_mainFrame;

        /// <summary>
        /// The getter casts the stored object back to the frame type; a null field yields null.
        /// </summary>
        public SharedViewsFrame MainFrame
        {
            get => (SharedViewsFrame)m_mainFrame;
            set => m_mainFrame = value;
        }

        /// <summary>
        /// Replaced each time a pipeline is built, so it always refers to the most recent share
        /// run.
        /// </summary>
        public NotificationHelper NotificationHelper { get; private set; }

        public SharedViewController()
        {
        }

        /// <summary>
        /// Lets the extractor helper clean up when the application closes.
        /// </summary>
        public void OnShutdown()
        {
            ExtractorHelper.OnShutdown();
        }

        /// <summary>
        /// The two lists carry the chosen views split by kind; startCollaborationHandler puts
        /// exactly one id into one of them.
        /// </summary>
        public void ShareViews(string displayName, IList<Autodesk.Revit.DB.ElementId> view3dIds,
            IList<Autodesk.Revit.DB.ElementId> view2dIds, UploadSession uploadSession)
        {
            if (UIApp == null || UIApp.ActiveUIDocument == null)
            {
                // Better not to show warnings. Users may by accident select many views, 
                // then click New Shared View command, then un-select the views, that should
                // again be normal operations.
                return;
            }

            // current active doc
            var document = UIApp.ActiveUIDocument.Document;
            // An unsaved model has no path, so there are no files to copy and the share is
            // abandoned.
            if (document.PathName == string.Empty)
                return; // command is not possible for unsaved models

            // View counts are recorded before the pipeline is built, so they are collected even if
            // the pipeline is never created.
            SharedViewsAdpAnalytics.Instance.CollectViewTypeNum(document, view3dIds, view2dIds);
            var pipeline = CreatePipeline(document, displayName, view3dIds, view2dIds, uploadSession);
            if (pipeline == null)
            {
                return;
            }
            // The document is the input to the first step; each step's result feeds the next.
            pipeline.Execute(document);
        }

        private TPLPipeline<Document, String> CreatePipeline(Document document, string displayName, 
            IList<Autodesk.Revit.DB.ElementId> view3dIds, IList<Autodesk.Revit.DB.ElementId> view2dIds, UploadSession uploadSession)
        {
            // One cancellation source per run: NotificationHelper receives the source and
            // ExtractData receives its token, so both share the same cancellation.
            var cancellationTokenSource = new CancellationTokenSource();

            // Requires MainFrame to be set; its dispatcher is handed to the notification helper.
            Dispatcher currentThreadDispatcher = MainFrame.Dispatcher;
            NotificationHelper = new NotificationHelper(displayName, currentThreadDispatcher, cancellationTokenSource, uploadSession.Id, MainFrame);

            TPLPipeline<Document, String> pipeline = new TPLPipeline<Document, string>()
                .AddStep<Document, Tuple<string, string>>(doc =>
                {
                    // Each step records its own analytics category and then rethrows, so the
                    // pipeline still sees the failure.
                    try
                    {
                        // notify UI for preparing data
                        NotificationHelper.NotifyInProcessing(ProcessingStage.CopyToTempFolder);
                        // A failure to obtain the process start information is only journaled; the
                        // step still goes on to PrepareDataFiles.
                        ProcessStartInfo Inf = new ProcessStartInfo();
                        if (!UIFrameworkServices.UIPackageServices.GetRevitProcessStartInfo(ref Inf))
                        {
                            Utility.LogJournal("SharedViews GetRevitProcessStartInfo Fail !");
                        }
                        // Returns the output folder and main file that the next step receives as
                        // Item1 and Item2.
                        return DocManager.PrepareDataFiles(document);
                    }
                    catch (Exception ex)
                    {
                        SharedViewsAdpAnalytics.Instance.CollectCopyFileException(ex.Message);
                        throw;
                    }
                })
            .AddStepAsync<Tuple<string, string>, String>(async outputFolderAndMainFile =>
             {
                 // notify UI for extracting data
                 NotificationHelper.NotifyInProcessing(ProcessingStage.ExtractData);
                        // The two help links are built before the try so both error branches can
                        // attach them to the notification.
                        List<HyperLinkData> hrefArray = new List<HyperLinkData>();
                 hrefArray.Add(new HyperLinkData(SharedViews.Properties.Resources.ContactSupport, () =>
                    {
                        var contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, Utility.GetContactSupportUrl(document));
                        contextHelp.Launch();
                    }));
                 hrefArray.Add(new HyperLinkData(SharedViews.Properties.Resources.WhyProcessFail, () =>
                    {
                        var contextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.ChmFile, "HID_WHY_EXTRACTOR_FAILS");
                        contextHelp.Launch();
                    }));
                        try
                 {
                     // If the journal path cannot be read, extraction still runs with an empty
                     // journal directory.
                     string journalDirectory = string.Empty;
                     try
                     {
                         journalDirectory = Path.GetDirectoryName(UIApp.Application.RecordingJournalFilename);
                     }
                     catch (Exception e)
                     {
                         Utility.LogJournal("Shared View get journal directory error:" + e.Message);
                     }
                     // The run's token lets cancellation interrupt the extraction.
                     var collaborationFolder = await ExtractorHelper.ExtractData(outputFolderAndMainFile.Item1, outputFolderAndMainFile.Item2,
                         view3dIds, view2dIds, cancellationTokenSource.Token, journalDirectory);
                     return collaborationFolder;
                 }
                 catch (OperationCanceledException)
                 {
                     // A cancel is rethrown without an error notification or analytics, so the
                     // user sees no failure message for it.
                     throw;
                 }
                 catch (ExtractInternalException e)
                 {
                     // Internal extractor failures get their own instruction text; the later catch
                     // gives every other exception the generic text.
                     NotificationHelper.NotifyError(SharedViews.Properties.Resources.ExtractErrorInstruct, SharedViews.Properties.Resources.ProcessError, hrefArray);
                     SharedViewsAdpAnalytics.Instance.CollectExtractException(e.Message);
                     throw;
                 }
                 catch (Exception e)
                 {
                     NotificationHelper.NotifyError(SharedViews.Properties.Resources.UnexpectedError, SharedViews.Properties.Resources.ProcessError, hrefArray);
                     SharedViewsAdpAnalytics.Instance.CollectExtractException(e.Message);
                     throw;
                 }
             })
            .AddStep<string, String>(outputFolder =>
            {
                try
                {
                    // Packages the extracted folder under the display name and returns the path of
                    // the file to upload.
                    return SimpleShareDataWrapper.GenerateCollaborationFile(outputFolder, displayName);
                }
                catch (Exception ex)
                {
                    SharedViewsAdpAnalytics.Instance.CollectPackageException(ex.Message);
                    throw;
                }
            })
            .SetResultCallback(collaborationFilePath =>
            {
                // notify UI for uploading data
                NotificationHelper.NotifyInProcessing(ProcessingStage.Upload);

                // collaborationFilePath is the file to be uploaded
                FileInfo info = new FileInfo(collaborationFilePath);
                // These fields are what the upload and HostObject.uploadCompleted rely on later;
                // FileDirectoryName is used there to find the temporary folder to delete.
                uploadSession.CollaborationFileName = info.Name;
                uploadSession.DisplayName = displayName;
                uploadSession.FileSize = info.Length;
                uploadSession.FileFullPath = info.FullName;
                uploadSession.FileDirectoryName = info.DirectoryName;

                // Start uploading of this generated file 

                MainFrame?.StartUpload(uploadSession);

            });
            return pipeline;
        }

        public void startCollaborationHandler(UploadSession uploadSession)
        {
            // The click is counted even if a check below cancels the command or MainFrame is null.
            SharedViewsAdpAnalytics.Instance.CollectClickNewSharedViewButton();

            // Queued on the frame's dispatcher rather than run inline; with no frame nothing is
            // queued.
            MainFrame?.Dispatcher.BeginInvoke(
            new Action( () =>
            {
                // current active doc
                var doc = UIApp.ActiveUIDocument.Document;
                if (doc == null)
                {
                    Utility.LogJournal("SharedView startCollaborationHandler document is null");
                    return;
                }
                var view = UIApp.ActiveUIDocument.ActiveGraphicalView;
                // Only printable graphical views can be shared.
                if (view == null || !view.CanBePrinted)
                {
                    showSharedViewErrorDialog("viewNotSupported.png",
                        SharedViews.Properties.Resources.UnableCreateTxt,
                        SharedViews.Properties.Resources.ViewNotSupported,
                        "NotSupportedViewErrorDialog",
                        "ViewNotSupported");
                    return;
                }
                // Requires a saved model: a cloud model must be unmodified, and a local one must
                // also have a path and match the version stored on disk.
                if (!Utility.CheckFileSave(doc))
                {
                    var taskDialog = new TaskDialog(SharedViews.Properties.Resources.SaveDialogTitle);
                    // Appends to the dialog's main instruction rather than replacing it.
                    taskDialog.MainInstruction += SharedViews.Properties.Resources.SaveDialogContent;
                    taskDialog.TitleAutoPrefix = false;
                    taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                    taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                    taskDialog.Show();
                    return;
                }
                // Models on a Revit Server, or models that link files from one, are refused.
                if (DocManager.IsRevitServerCentralFile(doc) || DocManager.HasLinkFileFromRevitServer(doc))
                {
                    showSharedViewErrorDialog("unableCreateShareViewCentralFile.png",
                        SharedViews.Properties.Resources.UnableCreateTxt,
                        SharedViews.Properties.Resources.NotSupportCentralFileAndLink,
                        "NotSupportedFileErrorDialog");
                    return;
                }
                // Only one extraction may run at a time.
                if (!ExtractorHelper.CheckNoExtractorRunning())
                {
                    showSharedViewErrorDialog("unableCreateShareViewBeingCreated.png",
                        SharedViews.Properties.Resources.UnableCreateTxt,
                        SharedViews.Properties.Resources.AnotherShareIsCreateTxt,
                        "ExtractNotFinishedErrorDialog");
                    return;
                }
                IList<Autodesk.Revit.DB.ElementId> view3dIds = new List<Autodesk.Revit.DB.ElementId>();
                IList<Autodesk.Revit.DB.ElementId> view2dIds = new List<Autodesk.Revit.DB.ElementId>();
                // The active view's id goes into exactly one list, chosen by whether the active
                // graphical view is 3D.
                if(Utility.Is3dView(UIApp))
                {
                    view3dIds.Add(UIApp.ActiveUIDocument.ActiveView.Id);
                }
                else
                {
                    view2dIds.Add(UIApp.ActiveUIDocument.ActiveView.Id);
                }
                var dialog = new CreateSharedViewDialog(UIApp);
                // The handler captures the lists and the session, so the name typed in the dialog
                // becomes the display name of this run.
                dialog.onOKEvent += () =>
                {
                    ShareViews(dialog.GetInputName(), view3dIds, view2dIds, uploadSession);
                };
                // Journaled before ShowDialog, which blocks until the dialog closes.
                JournalWriter.WriteAsyncEvent("Show CreateSharedView Dialog", () => { });
                dialog.ShowDialog();
            }),System.Array.Empty<object>());
        }

        /// <summary>
        /// Show the shared view error dialog.
        /// </summary>
        private void showSharedViewErrorDialog(string iconPath, string header, string description, string dialogName = "", string asyncEventJournal = "")
        {
            var viewErrorDialog = new SharedViewErrorDialog(UIApp, "");
            // Relative icon path, e.g. "viewNotSupported.png" becomes
            // "../Resources/viewNotSupported.png".
            viewErrorDialog.IconPath = "../Resources/" + iconPath;
            viewErrorDialog.Header = header;
            viewErrorDialog.Description = description;
            viewErrorDialog.Name = dialogName;
            // When a journal event name is given, the dialog is shown modeless and the event is
            // journaled; otherwise it is modal. Of the three callers here, only the
            // unsupported-view check passes a name.
            if (!string.IsNullOrEmpty(asyncEventJournal))
            {
                viewErrorDialog.Show();
                MainFrame?.AsyncEventJournal(asyncEventJournal);
            }
            else
            {
                viewErrorDialog.ShowDialog();
            }
        }     
    }
}
