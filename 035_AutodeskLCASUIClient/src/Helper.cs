/*
 * Turns the result of a remote load-combination job into Revit LoadCombination elements and drives
 * the dialogs around that job. LoadCombinationsReady is the callback a service caller invokes with
 * a job response. Depending on the status and on whether the input page is open, it updates the
 * page, asks the user, polls again or offers cancellation. Completed jobs go through
 * RegisterLoadCombinations, which fetches the combinations through the caller and then runs
 * CreateOrUpdateLoadCombination and SetLoadCombinationUsages inside one transaction. The job id
 * kept in the project's extensible storage ties a response to the open project. Static URI and
 * settings helpers serve the caller.
 */
using Autodesk.LCASUIClient.Interop.Helpers;
using Autodesk.LCASUIClient.Serialization.Responses;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Autodesk.LCASUIClient
{
    internal class Helper
    {
        private Settings1 _settings1 = new Settings1();
        /// <summary>
        /// Static and replaced by every constructor, so the static Check methods report through the
        /// messages helper of the most recently built Helper.
        /// </summary>
        private static MessagesHelper _messagesHelper;
        private Action<Document, string> _writeJobIdAction;
        /// <summary>
        /// Set only after the transaction in RegisterLoadCombinations commits. Callers build a
        /// fresh Helper for each attempt and read this flag to decide whether to delete the job.
        /// </summary>
        private bool _loadCombinationsRegistered;

        public static Uri ComposeUri(Uri baseAddress, string command)
        {
            // Joins the base's original text and the command with one slash: a base ending in
            // "api" and the command "jobs" give "api/jobs".
            return new Uri(baseAddress.OriginalString + "/" + command);
        }

        /// <summary>
        /// A null document is rejected with an exception, so a constructed Helper always has a
        /// messages helper bound to a project.
        /// </summary>
        public Helper(Document document)
        {
            if (document != null)
            {
                _messagesHelper = new MessagesHelper(document);
            }
            else
            {
                throw new Exception(Autodesk.LCASUIClient.Resources.Dialogs.ProjectShouldBeSet);
            }
        }

        /// <summary>
        /// Applies the same null-document rule as the other constructor. Only this overload stores
        /// the job-id writer.
        /// </summary>
        public Helper(Document document, Action<Document, string> writeJobIdAction)
        {
            if (document != null)
            {
                _messagesHelper = new MessagesHelper(document);
            }
            else
            {
                throw new Exception(Autodesk.LCASUIClient.Resources.Dialogs.ProjectShouldBeSet);
            }
            _writeJobIdAction = writeJobIdAction;
        }

        public List<string> ExtractSchemaNamesFromData(object inputData)
        {
            return new List<string>();
        }

        public static void CheckLCASServiceParameters(Settings1 settings)
        {
            // The base URL and the routine id must both be non-empty.
            if (string.IsNullOrEmpty(settings.baseUrl) || string.IsNullOrEmpty(settings.RoutineId))
            {
                _messagesHelper.ManageError(new Exception(Autodesk.LCASUIClient.Resources.Dialogs.LCASUIServiceConfigurationNotSet));
                //throw standard exception to break method flow and not show the service is busy error
                throw new Exception();
            }
        }

        public static void CheckPoolingParameters(Settings1 settings)
        {
            if (string.IsNullOrEmpty(settings.PoolingPeriod))
            {
                _messagesHelper.ManageError(new Exception(Autodesk.LCASUIClient.Resources.Dialogs.LCASUIServicePoolingPeriodNotSet));
                // Unlike the configuration check, this throws with the same message text, so the
                // caller's exception also carries it.
                throw new Exception(Autodesk.LCASUIClient.Resources.Dialogs.LCASUIServicePoolingPeriodNotSet);
            }
        }

        public static void CheckDownloadPath(Settings1 settings)
        {
            // The local path must be set and must already exist as a directory; it is not created
            // here.
            if (string.IsNullOrEmpty(settings.LCASUILocalPath) || !Directory.Exists(settings.LCASUILocalPath))
            {
                var download = Resources.Dialogs.LoadCombinationsDownloadPathNotSet;
                _messagesHelper.ManageError(new Exception(Resources.Dialogs.LoadCombinationsDownloadPathNotSet));
                throw new Exception(Resources.Dialogs.LoadCombinationsDownloadPathNotSet);
            }
        }

        public static Uri AddUriParameters(Uri command, Dictionary<string,string> parameters) 
        {
            // Null or empty parameters return the same Uri instance unchanged.
            if(parameters == null || parameters.Count == 0)
                return command;

            StringBuilder newString = new StringBuilder();

            newString.Append(command.OriginalString);
            newString.Append("?");

            // The countdown puts "&" between pairs but not after the last one: pairs a=1 and b=2
            // append "?a=1&b=2" to the command text. Keys and values are appended exactly as
            // given.
            var count = parameters.Count;
            foreach(var pair in parameters)
            {
                newString.Append(pair.Key);
                newString.Append("=");
                newString.Append(pair.Value);
                count--;

                if(count > 0)
                {
                    newString.Append("&");
                }
            }
            
            return new Uri(newString.ToString());
        } 

        /// <summary>
        /// Branches on the job status string. COMPLETED with output registers combinations or
        /// offers a download. PROCESSING or QUEUED polls again while the page is open and otherwise
        /// offers cancellation. Every other status, including FAILED and CANCELED, ends in the
        /// cancel-job confirmation. saveLoadCombinations matters only while the page is open, and
        /// IsBackgroundWorker suppresses the command links. Any exception is caught and shown
        /// through the messages helper.
        /// </summary>
        public void LoadCombinationsReady(object response, Document document, LCASServiceCaller parentCaller, bool saveLoadCombinations = false)
        {
            try
            {
                Settings1 settings = new Settings1();

                TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                taskDialog.Title = Resources.Dialogs.LCASResponseTitle;

                if (response == null)
                {
                    _messagesHelper.ManageError(new Exception(Resources.Dialogs.LCASServiceNullResponse));
                    return;
                }

                // A non-null response must be a JobResponse. Any other type throws an invalid
                // cast, which the catch below reports.
                Autodesk.LCASUIClient.Serialization.Responses.JobResponse jobResponse = (Autodesk.LCASUIClient.Serialization.Responses.JobResponse)response;

                // The job id stored in the project decides whether this response still applies. It
                // is cleared once combinations are registered or the job is cancelled.
                var jobId = ExtensibleStorageHelper.GetStorageField(StorageFields.JobId);

                if (string.IsNullOrEmpty(jobId)) // we must assume that the project was closed while job was processing, so there's no need for dialog
                {
                    return;
                }

                // A completed job needs non-null Output. Without it, the job falls to the last
                // branch and is offered for cancellation.
                if (jobResponse.Status == JobStatus.COMPLETED.ToString() && jobResponse.Output != null)
                {
                    string output = ((Autodesk.LCASUIClient.Serialization.Responses.JobResponse)response).Output.ToString();

                    // An open page changes the whole flow: no dialog is shown, and registration
                    // happens only when saveLoadCombinations is set.
                    if (parentCaller.LcasPage != null)
                    {
                        if (saveLoadCombinations)
                        {
                            // A new Helper starts with _loadCombinationsRegistered false, so the
                            // flag reflects only this registration attempt.
                            Helper helper = new Helper(document);
                            helper.RegisterLoadCombinations(document, output, parentCaller);
                            if (helper._loadCombinationsRegistered)
                            {
                                // The remote job and the stored id are removed only after a
                                // committed registration. A failed registration leaves both, so
                                // the job can be downloaded again.
                                parentCaller.DeleteJob(jobId);
                                ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, string.Empty);
                                parentCaller.LcasPage.ChangeProgressMessage(Resources.Dialogs.LoadCombinationsDownloadedMessage);
                            }
                        }
                        else
                        {
                            // The job is completed but not meant to be saved, so the progress text
                            // is only cleared.
                            parentCaller.LcasPage.ChangeProgressMessage(string.Empty);
                        }
                    }
                    else
                    {
                        taskDialog.MainContent = Resources.Dialogs.LoadCombinationsReadyToDownload;
                        taskDialog.AllowCancellation = true;

                        // A background worker gets no dialog at all here, so a completed job is
                        // left for a foreground call when no page is open.
                        if (!parentCaller.IsBackgroundWorker)
                        {
                            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Resources.Dialogs.DownloadLoadCombinationsOption);
                            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, Resources.Dialogs.CancelLoadCombinationsJobOption);
                            taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                            taskDialog.DefaultButton = TaskDialogResult.Close;

                            var taskDialogResult = taskDialog.Show();

                            if (TaskDialogResult.CommandLink1 == taskDialogResult)
                            {
                                if (output == null)
                                {
                                    DialogForWrongJobResult(jobResponse, document, parentCaller);
                                    return;
                                }

                                // This reads as (page open and not closing) or (no page).
                                // Registration is skipped only when the page exists and
                                // StartCloseLCASInputPage has marked it as closing.
                                if (parentCaller.LcasPage != null && !parentCaller.LcasPage.CloseCalled || parentCaller.LcasPage == null)
                                {
                                    Helper helper = new Helper(document);
                                    helper.RegisterLoadCombinations(document, output, parentCaller);
                                    if (helper._loadCombinationsRegistered)
                                    {
                                        parentCaller.DeleteJob(jobId);
                                        ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, string.Empty);
                                    }
                                }
                            }
                            else if (TaskDialogResult.CommandLink2 == taskDialogResult)
                            {
                                // The cancel link leads to CancelJob, which asks for confirmation
                                // a second time before deleting.
                                CancelJob(jobResponse.Id, document, parentCaller);
                            }
                        }
                    }
                }
                else if (jobResponse.Status == JobStatus.PROCESSING.ToString() || jobResponse.Status == JobStatus.QUEUED.ToString())
                {
                    taskDialog.MainContent = string.Format(Resources.Dialogs.LoadCombinationsJobNotReadyMessage, jobResponse.Status);

                    if (parentCaller.LcasPage != null)
                    {
                        parentCaller.LcasPage.ChangeProgressMessage(string.Format(Resources.Dialogs.LoadCombinationsJobNotReadyMessage, jobResponse.Status));
                    }

                    taskDialog.AllowCancellation = true;

                    // Background workers get no cancel link, and their dialog result is not
                    // treated as a cancel request below.
                    if (!parentCaller.IsBackgroundWorker)
                    {
                        taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Resources.Dialogs.CancelLoadCombinationsJobOption);
                    }
                    taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                    taskDialog.DefaultButton = TaskDialogResult.Close;

                    bool jobCanceled = false;
                    // Without a page, the status is shown in a dialog. With a page open, the
                    // status goes only to the progress text, and the job is searched for again
                    // unless the page is closing.
                    if (parentCaller.LcasPage == null)
                    {
                        var taskDialogResult = taskDialog.Show();
                        if (!parentCaller.IsBackgroundWorker && TaskDialogResult.CommandLink1 == taskDialogResult)
                        {
                            CancelJob(jobId, document, parentCaller);
                            jobCanceled = true;
                        }
                    }
                    else
                    {
                        if (!jobCanceled && !parentCaller.LcasPage.CloseCalled)
                            parentCaller.SearchForJob(jobId);
                    }
                }
                else
                {
                    // FAILED and CANCELED each set their own message. Both, along with any status
                    // not recognized above, then go to CancelJob.
                    if (jobResponse.Status == JobStatus.FAILED.ToString())
                    {
                        taskDialog.MainContent = string.Format(Resources.Dialogs.LoadCombinationsJobFailedMessage, jobResponse.Status);

                        if (parentCaller.LcasPage != null)
                        {
                            parentCaller.LcasPage.ChangeProgressMessage(string.Format(Resources.Dialogs.LoadCombinationsJobFailedMessage, jobResponse.Status));
                        }
                    }
                    else if (jobResponse.Status == JobStatus.CANCELED.ToString())
                    {
                        taskDialog.MainContent = string.Format(Resources.Dialogs.LoadCombinationsJobCanceledMessage, jobResponse.Status);

                        if (parentCaller.LcasPage != null)
                        {
                            parentCaller.LcasPage.ChangeProgressMessage(string.Format(Resources.Dialogs.LoadCombinationsJobCanceledMessage, jobResponse.Status));
                        }
                    }

                    CancelJob(jobResponse.Id, document, parentCaller);
                }
            }
            catch (System.Exception ex)
            {
                _messagesHelper.ManageError(ex);
            }
        }

        /// <summary>
        /// Shown when a download was chosen but there is no output text. The only action it offers
        /// is cancelling the job through CancelJob.
        /// </summary>
        private void DialogForWrongJobResult(Autodesk.LCASUIClient.Serialization.Responses.JobResponse jobResponse, Document document, LCASServiceCaller parentCaller)
        {
            TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);

            taskDialog.MainContent = Resources.Dialogs.LoadCombinationsDownloadLinkNotSet;
            taskDialog.AllowCancellation = true;

            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Resources.Dialogs.CancelLoadCombinationsJobOption);
            taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
            taskDialog.DefaultButton = TaskDialogResult.Close;

            var taskDialogResult2 = taskDialog.Show();
            if (TaskDialogResult.CommandLink1 == taskDialogResult2)
            {
                CancelJob(jobResponse.Id, document, parentCaller);
            }
        }

        /// <summary>
        /// The output text is JSON holding a SignedUrl. The caller fetches the combination list
        /// from that location, and the list is deserialized and written in one transaction. Any
        /// failure, including a missing load case, reaches the catch before Commit. Disposing the
        /// uncommitted transaction then rolls back the whole batch, and _loadCombinationsRegistered
        /// stays false.
        /// </summary>
        public void RegisterLoadCombinations(Document document, string outputLoadCombinations, LCASServiceCaller parentCaller)
        {
            try
            {
                var outputObject = JsonConvert.DeserializeObject<Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationsOutput>(outputLoadCombinations);
                string loadCombinations = GetLoadCombinationsFromStorage(parentCaller, outputObject.SignedUrl);

                Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationsClass loadCombinationsClass = JsonConvert.DeserializeObject<Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationsClass>(loadCombinations);

                using (Transaction transaction = new Transaction(document, "Create/Update Load Combinations"))
                {
                    transaction.Start();
                    // The batch name is the whole number of seconds elapsed since the start of the
                    // current year, with the text after "." dropped. One day and ten seconds into
                    // the year gives 86410, so names become "86410-<name>". Registrations in
                    // different seconds of the same year get different prefixes.
                    DateTime today = new DateTime(DateTime.Now.Year, 1, 1);
                    DateTime now = DateTime.Now;
                    var totalSeconds = (now - today).TotalSeconds;
                    string batchName = totalSeconds.ToString().Split('.')[0];

                    foreach (var loadCombinationJson in loadCombinationsClass.Combination)
                    {
                        CreateOrUpdateLoadCombination(document, loadCombinationJson, batchName);
                    }
                    transaction.Commit();
                    // Set only after Commit, so callers delete the remote job only when the
                    // combinations are actually in the model.
                    _loadCombinationsRegistered = true;
                }

                // The completion dialog appears only when there is no page. With a page,
                // LoadCombinationsReady reports through the progress text instead.
                if (parentCaller.LcasPage == null)
                {
                    TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                    taskDialog.MainContent = Resources.Dialogs.LoadCombinationsDownloadedMessage;
                    taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                    taskDialog.DefaultButton = TaskDialogResult.Close;

                    var taskDialogResult = taskDialog.Show();
                }
            }
            catch (System.Exception ex)
            {
                _messagesHelper.ManageError(ex);
            }
        }

        public string GetLoadCombinationsFromStorage(LCASServiceCaller parentCaller, string storageLocation)
        {
            return parentCaller.GetLoadCombinationsFromStorage(storageLocation);
        }

        /// <summary>
        /// With a batch name, the lookup by name is skipped and a new serviceability combination is
        /// always created under the prefixed name. Only a null batch name reuses an existing
        /// combination with the same name. That combination's usages and components are then
        /// replaced.
        /// </summary>
        private void CreateOrUpdateLoadCombination(Document document, Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationJson loadCombinationJson, string batchName = null)
        {
            FilteredElementCollector loadCombinationsCollector = new FilteredElementCollector(document);
            var loadCombinations = loadCombinationsCollector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadCombination)).ToElements();
            Autodesk.Revit.DB.Structure.LoadCombination loadCombination = null;

            if (batchName == null)
            {
                foreach (var currentElement in loadCombinations)
                {
                    Autodesk.Revit.DB.Structure.LoadCombination loadCombinationAux = currentElement as Autodesk.Revit.DB.Structure.LoadCombination;
                    if (loadCombinationAux.Name == loadCombinationJson.Name)
                    {
                        loadCombination = loadCombinationAux;
                        break;
                    }
                }
            }
            
            if (loadCombination == null)
            {
                string combinationName = loadCombinationJson.Name;
                if (batchName != null)
                {
                    combinationName = $"{batchName}-{combinationName}";
                }
                loadCombination = Autodesk.Revit.DB.Structure.LoadCombination.Create(document, combinationName, Autodesk.Revit.DB.Structure.LoadCombinationType.Combination, Autodesk.Revit.DB.Structure.LoadCombinationState.Serviceability);
            }

            SetLoadCombinationUsages(document, loadCombinationJson, loadCombination);
            List<Autodesk.Revit.DB.Structure.LoadComponent> loadCaseAndFactorList = new List<Autodesk.Revit.DB.Structure.LoadComponent>();

            // A combination without load cases throws, which aborts the whole batch in
            // RegisterLoadCombinations.
            if (loadCombinationJson.LoadCases == null) throw new Exception(string.Format(Resources.Dialogs.LoadCasesAreNotSetUnderCombination, loadCombinationJson.Name));

            foreach (var loadCombCase in loadCombinationJson.LoadCases)
            {
                List<LoadCase> loadCasesList = new List<LoadCase>();

                FilteredElementCollector loadCasesCollector = new FilteredElementCollector(document);
                // The load-case collector is re-run for every entry of the combination.
                var loadCases = loadCasesCollector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadCase)).ToElements();
                Autodesk.Revit.DB.Structure.LoadCase loadCase = null;

                foreach (var currentElement in loadCases)
                {
                    Autodesk.Revit.DB.Structure.LoadCase loadCaseCaux = currentElement as Autodesk.Revit.DB.Structure.LoadCase;
                    // Matches the element id's numeric value against the LoadCaseId from the JSON.
                    if (loadCaseCaux.Id.Value == loadCombCase.LoadCaseId)
                    {
                        loadCase = loadCaseCaux;
                        break;
                    }
                }

                // A load case id that is not in the project throws, naming the id, and aborts the
                // batch.
                if (loadCase == null)
                {
                    throw new Exception(string.Format(Resources.Dialogs.LoadCaseDoesntExistMessage, loadCombCase.LoadCaseId.ToString()));
                }

                loadCaseAndFactorList.Add(new Autodesk.Revit.DB.Structure.LoadComponent(loadCase.Id,(double)loadCombCase.Factor));
            }

            // The collected components replace all existing components of the combination in one
            // call.
            loadCombination.SetComponents(loadCaseAndFactorList);
        }

        /// <summary>
        /// Collects the id of every LoadUsage whose name is contained in the JSON usage. It accepts
        /// either the service's LoadCombinationJson or JSLoadCombinationData. For any other object,
        /// or when the project has no usages, an empty list is set, which clears the combination's
        /// usages.
        /// </summary>
        public static void SetLoadCombinationUsages(Document document, object loadCombinationJson, LoadCombination loadCombination)
        {
            FilteredElementCollector loadUsageCollector = new FilteredElementCollector(document);
            var loadUsages = loadUsageCollector.OfClass(typeof(Autodesk.Revit.DB.Structure.LoadUsage)).ToElements();
            List<ElementId> loadUsageIds = new List<ElementId>();

            if (loadUsages.Count > 0)
            {
                foreach (var currentElement in loadUsages)
                {
                    if(loadCombinationJson is Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationJson)
                    {
                        if (((Autodesk.LCASUIClient.Serialization.Responses.LoadCombinationJson)loadCombinationJson).Usage.Contains(currentElement.Name))
                        {
                            loadUsageIds.Add(currentElement.Id);
                        }
                    }
                    else if(loadCombinationJson is JSLoadCombinationData)
                    {
                        if(((JSLoadCombinationData)loadCombinationJson).Usage.Contains(currentElement.Name))
                        {
                            loadUsageIds.Add(currentElement.Id);
                        }
                    }
                }
            }

            loadCombination.SetUsageIds(loadUsageIds);
        }

        /// <summary>
        /// Asks before deleting. On confirmation, the remote job is deleted and the stored job id
        /// is cleared, so later responses for this job return early in LoadCombinationsReady.
        /// Dismissing the dialog leaves both untouched.
        /// </summary>
        private void CancelJob(string jobId, Document document, LCASServiceCaller parentCaller)
        {
            TaskDialog taskDialog = new TaskDialog(Resources.Dialogs.CancelLoadCombinationsJobOption);
            taskDialog.Title = Resources.Dialogs.LoadCombinationsServiceTitle;
            taskDialog.MainContent = Resources.Dialogs.CancelLoadCombinationsJobQuestion;
            taskDialog.AllowCancellation = true;
            taskDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, Resources.Dialogs.CancelLoadCombinationsJobOption);

            var taskDialogResult = taskDialog.Show();
            if (TaskDialogResult.CommandLink1 == taskDialogResult)
            {
                parentCaller.DeleteJob(jobId);
                ExtensibleStorageHelper.SetStorageField(StorageFields.JobId, string.Empty);
                TaskDialog taskDialog2 = new TaskDialog(Resources.Dialogs.LoadCombinationsTitle);
                taskDialog2.MainContent = Resources.Dialogs.CancelLoadCombinationsJobConfirmation;

                var taskDialogResult2 = taskDialog2.Show();
            }
        }

    }
}
