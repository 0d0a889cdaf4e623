/*
 * Runs a two-step cloud collaboration workflow for a Revit document through Revit external events,
 * which Revit runs later from its own API context. ExternalEventMgr keeps one journalable
 * ExternalEvent, its handler and a parameter holder for each task type. Callers store an object
 * array with Raise, and handlers read it back with GetParameters. The start-worksharing handler
 * can enable cloud worksharing for a single-user model, then raises the save handler and passes it
 * the same parameters. The save handler saves to the cloud, follows the cloud and local-cache
 * saves through DocumentSavingAs and DocumentSavedAs, and reports progress, errors and analytics
 * to the progress dialog singleton.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using Autodesk.Revit.C4R;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using ModelBrowser.Properties;
using ModelBrowser.WorksharingUI;
using ModelBrowser.WorksharingUI.CollaborateInitialDialogs.Commands;
using Newtonsoft.Json.Linq;
using UIFramework;

namespace ModelBrowser.ExternalEvents
{
    /// <summary>
    /// Registry keyed by ExternalEventTaskType that ties each task to its event, its handler and
    /// its last parameters. Raise reads events and handlers with the dictionary indexer, so a task
    /// type that was never registered throws KeyNotFoundException there.
    /// </summary>
    public class ExternalEventMgr
    {
        public ExternalEventMgr()
        {
            // The three dictionaries share keys. The parameter dictionary stays empty until the
            // first Raise for a type adds a holder for it.
            m_events = new Dictionary<ExternalEventTaskType, ExternalEvent>();
            m_eventHandlers = new Dictionary<ExternalEventTaskType, IExternalEventHandler>();
            m_params = new Dictionary<ExternalEventTaskType, ExternalEventParameters>();

            // Both tasks are registered up front. The start-worksharing handler later raises
            // SaveProjectToA360 through this same manager, so that entry must already exist.
            CreateEventHandler(ExternalEventTaskType.SaveProjectToA360, new ExternalEventSaveProjectToA360());
            CreateEventHandler(
                ExternalEventTaskType.StartWorksharingAndCreateWorksets,
                new ExternalEventStartWorkSharingAndCreateWorksets()
            );
        }

        /// <summary>
        /// Calling this again with a registered type replaces the handler and the event in place.
        /// Any parameters already stored for that type are kept.
        /// </summary>
        public void CreateEventHandler(ExternalEventTaskType evtType, IExternalEventHandler evtHandler)
        {
            m_eventHandlers[evtType] = evtHandler;
            m_events[evtType] = ExternalEvent.CreateJournalable(evtHandler);
        }

        /// <summary>
        /// Returns null when Raise has never run for this type, so a handler that indexes the
        /// result straight away needs an earlier Raise with a filled array.
        /// </summary>
        public object[] GetParameters(ExternalEventTaskType type)
        {
            if (!m_params.ContainsKey(type) || null == m_params[type])
            {
                return null;
            }

            return m_params[type].GetParameters();
        }

        /// <summary>
        /// Does nothing until Raise has created the holder for the type, which is why the
        /// start-worksharing handler calls Raise before SetParameters.
        /// </summary>
        internal void SetParameters(ExternalEventTaskType type, object[] parameters)
        {
            if (!m_params.ContainsKey(type) || null == m_params[type])
            {
                return;
            }

            m_params[type].SetParameters(parameters);
        }

        /// <summary>
        /// Stores the parameters and queues the event. The handler runs later, when Revit processes
        /// the request, so it reads whatever array the holder has at that point, including one put
        /// in with SetParameters after this call.
        /// </summary>
        public ExternalEventRequest Raise(ExternalEventTaskType type, object[] parameters)
        {
            // A still-pending event is disposed and replaced by a new event for the same handler,
            // which is then raised below. The stored parameters are replaced either way.
            if (m_events[type].IsPending)
            {
                m_events[type].Dispose();
                m_events[type] = ExternalEvent.CreateJournalable(m_eventHandlers[type]);
            }

            // The holder is created lazily here, and this is the only place a parameter entry is
            // added.
            if (!m_params.ContainsKey(type) || null == m_params[type])
            {
                m_params[type] = new ExternalEventParameters();
            }

            m_params[type].SetParameters(parameters);

            return m_events[type].Raise();
        }

        /// <summary>
        /// Removes the two known task types and then sets all three dictionaries to null. Once this
        /// has run, the other members would dereference a null dictionary, so nothing else may be
        /// called on the manager.
        /// </summary>
        public void RemoveAllEvents()
        {
            if (null != m_events)
            {
                m_events.Remove(ExternalEventTaskType.StartWorksharingAndCreateWorksets);
                m_events.Remove(ExternalEventTaskType.SaveProjectToA360);
                m_events = null;
            }

            if (null != m_eventHandlers)
            {
                m_eventHandlers.Remove(ExternalEventTaskType.StartWorksharingAndCreateWorksets);
                m_eventHandlers.Remove(ExternalEventTaskType.SaveProjectToA360);
                m_eventHandlers = null;
            }

            if (null != m_params)
            {
                m_params.Remove(ExternalEventTaskType.StartWorksharingAndCreateWorksets);
                m_params.Remove(ExternalEventTaskType.SaveProjectToA360);
                m_params = null;
            }
        }

        private Dictionary<ExternalEventTaskType, ExternalEvent> m_events;

        private Dictionary<ExternalEventTaskType, IExternalEventHandler> m_eventHandlers;

        private Dictionary<ExternalEventTaskType, ExternalEventParameters> m_params;

        /// <summary>
        /// Static log item passed to every LogTimer the two handlers create, so both steps share
        /// one instance.
        /// </summary>
        public static IDictionary<string, object> externalEventLogItem = new Dictionary<string, object>();
    }

    /// <summary>
    /// Plain holder for one task's object array. It keeps the reference it is given, so later
    /// changes to that array's elements are seen by whoever reads it.
    /// </summary>
    public class ExternalEventParameters
    {
        public ExternalEventParameters()
        {
            m_params = null;
        }

        public void SetParameters(object[] parameters)
        {
            m_params = parameters;
        }

        public object[] GetParameters()
        {
            return m_params;
        }

        protected object[] m_params;
    }

    /// <summary>
    /// First step of the workflow. Parameters are read by position: 0 is the Document, 1 is the
    /// model name, 2 is the cloud IProject and 3 is a bool that selects the single-user cloud model
    /// path.
    /// </summary>
    public class ExternalEventStartWorkSharingAndCreateWorksets : IExternalEventHandler
    {
        /// <summary>
        /// Writes journal status lines around the work. When Utils.CanEnableCloudCollaboration
        /// rejects the document, it returns without throwing and WorkshareCloudModel is not called.
        /// </summary>
        private void EnableWorkshareForCloud(Document document, string modelName, IProject cloudProject)
        {
            JournalUtils.JournalInitializationStatus(
                "EnableCloudCollaboration",
                "enabling A360 collaboration using model name \""
                + modelName
                + "\" and A360 project \""
                + Utils.ObjectPropertiesAsString(cloudProject)
                + "\"."
            );

            if (!Utils.CanEnableCloudCollaboration(document))
            {
                JournalUtils.JournalInitializationStatus(
                    "EnableCloudCollaboration",
                    "the document cannot be enabled for A360 cloud sharing."
                );
                return;
            }

            JournalUtils.JournalInitializationStatus(
                "EnableCloudCollaboration",
                "starting model save as cloud shared model."
            );
            document.WorkshareCloudModel(modelName);
        }

        public string GetName()
        {
            return "CollaborationProgress_StartWorksharing";
        }

        public void Execute(UIApplication app)
        {
            IDictionary<string, object> externalEventLogItem = ExternalEventMgr.externalEventLogItem;
            // The timer covers the whole method and is disposed when the using block ends.
            using (LogTimer timer = new LogTimer(externalEventLogItem))
            {
                timer.Start();

                Object[] currentEventParameters =
                    CollaborationProgressDialog.Instance.ExternalEventMgr.GetParameters(
                        ExternalEventTaskType.StartWorksharingAndCreateWorksets
                    );
                string region = string.Empty;
                bool logDataAndSucceed = true;

                // This flag is read before the try so the catch block can choose its messages by
                // it.
                bool IsSingleUserCloudModel = (bool)currentEventParameters[3];
                bool EnableWordshareSucceeded = false;

                try
                {
                    IProject currPrj = (IProject)currentEventParameters[2];
                    Document currDoc = (Document)currentEventParameters[0];

                    // Only the single-user path enables worksharing here; both paths go on to the
                    // upload step below.
                    if (IsSingleUserCloudModel)
                    {
                        EnableWorkshareForCloud(currDoc, (string)currentEventParameters[1], currPrj);
                        EnableWordshareSucceeded = true;
                        CollaborationProgressDialog.Instance.Status1.Text =
                            CollaborateUIRes.CollaborateEnabledWorksharing;
                        CollaborationProgressDialog.Instance.UpdateStatusTextColor(true);
                        ((Storyboard)CollaborationProgressDialog.Instance.Resources["Fin_Workshare"]).Begin();

                        //Log analytics data
                        try
                        {
                            // Single throws unless the project has exactly one external service,
                            // and the inner catch handles that. The region is filled only when
                            // that service is the ForgeDm one; otherwise it stays empty.
                            if (currPrj.ExternalServices.Single().Name == Constants.ForgeDm)
                            {
                                region =
                                    (string)
                                        (
                                            (Dictionary<string, object>)currPrj.ExternalServices.Single().Data
                                        )[Constants.ExternalServicesRegion];
                            }
                            JournalUtils.AddGeneralAnalyticsData(region, currDoc);

                            Skyscraper.AddAnalyticsData(
                                SkyscraperFacetConstants.ModelSizeInBytes,
                                new FileInfo(currDoc.PathName).Length.ToString()
                            );
                            Skyscraper.AddAnalyticsData(
                                SkyscraperFacetConstants.Operation,
                                "Start Worksharing And Create Worksets"
                            );
                            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.HubId, currPrj.Id.ToString());
                            Skyscraper.AddAnalyticsData(
                                SkyscraperFacetConstants.CorrelationId,
                                Guid.NewGuid().ToString()
                            );
                            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.OperationResult, "ok");
                            JournalUtils.AddTimerAnalyticsData(timer);
                        }
                        catch (Exception ex)
                        {
                            // An analytics failure is journalled but does not fail the operation.
                            // It only turns off the analytics request at the end of the method.
                            JournalUtils.JournalInitializationException(
                                "ExternalEventStartWorkSharingAndCreateWorksets",
                                "Exception building LogItem : " + ex.GetType().ToString(),
                                ex
                            );
                            logDataAndSucceed = false;
                        }
                    }

                    //This event performs everything for a single-user hosted model
                    //and the first portion of a team project hosted model
                    CollaborationProgressDialog.Instance.UploadingModelPanel.Visibility = Visibility.Visible;
                    ((Storyboard)CollaborationProgressDialog.Instance.Resources["Spin_Cloud"]).Begin();

                    // Raise runs first so the SaveProjectToA360 holder exists; SetParameters then
                    // overwrites the empty array with this event's four values. The save handler
                    // runs later, so it reads these values and not the empty array.
                    CollaborationProgressDialog.Instance.ExternalEventMgr.Raise(
                        ExternalEventTaskType.SaveProjectToA360,
                        new object[0]
                    );
                    //This parameter will be used in ExternalEventSaveProjectToA360 to process the local save
                    CollaborationProgressDialog.Instance.ExternalEventMgr.SetParameters(
                        ExternalEventTaskType.SaveProjectToA360,
                        currentEventParameters
                    );
                }
                catch (Exception e)
                {
                    // The outer catch leaves logDataAndSucceed unchanged, so the analytics request
                    // at the end is still sent, now with the ERROR result.
                    if (IsSingleUserCloudModel)
                    {
                        CollaborationProgressDialog.Instance.Status1.Text =
                            CollaborateUIRes.CollaborateEnableWorksharingFailed;
                        CollaborationProgressDialog.Instance.HelpHyperLinkRun.Text =
                            Resources.String_Revit_CloudModelInitiateFailureHelpMessage;
                    }
                    // The argument is true when the exception came before worksharing was marked
                    // enabled, and false when it came after, for example from the upload step.
                    CollaborationProgressDialog.Instance.UpdateStatusTextColor(!EnableWordshareSucceeded);
                    ((Storyboard)CollaborationProgressDialog.Instance.Resources["Failed_Workshare"]).Begin();
                    JournalUtils.JournalInitializationException(
                        "ExternalEventStartWorkSharingAndCreateWorksets.Execute",
                        "Exception building LogItem : " + e.GetType().ToString(),
                        e
                    );

                    Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.OperationResult, "ERROR");
                }

                if (logDataAndSucceed)
                {
                    Skyscraper.LogAnalyticsRequest(true);
                }
            }
        }

        public ExternalEventStartWorkSharingAndCreateWorksets() { }
    }

    /// <summary>
    /// Second step of the workflow: saves the document as a cloud model and follows the cloud and
    /// local-cache saves that result through application events. The fields carry state between
    /// Execute, the two application event handlers, ProcessLocalSaving and ProcessError.
    /// </summary>
    public class ExternalEventSaveProjectToA360 : IExternalEventHandler
    {
        public string GetName()
        {
            return "CollaborationProgress_SaveTo360";
        }

        /// <summary>
        /// Keeps short strings as they are and shortens long ones around an ellipsis. For example,
        /// a 26-letter name A to Z with 10 and 10 becomes ABCDEFGHIJ...QRSTUVWXYZ, while a name of
        /// 20 characters or fewer comes back unchanged.
        /// </summary>
        private static string TruncateName(string input, int startLen, int endLen)
        {
            if (input.Length <= startLen + endLen)
            {
                return input;
            }

            return input.Substring(0, startLen) + "..." + input.Substring(input.Length - endLen);
        }

        /// <summary>
        /// Stays Unknown when no file exists at the document's PathName.
        /// </summary>
        private string m_modelSize = "Unknown";
        /// <summary>
        /// Replaced at the start of each Execute so the cloud and local save analytics of one run
        /// share the same id.
        /// </summary>
        private Guid m_corrId = Guid.NewGuid();
        private string m_region = string.Empty;

        /// <summary>
        /// Fires before each save-as while Execute is subscribed. IsSavingAsCentralFile marks the
        /// cloud save; any other save-as is treated as the local-cache save and starts the local
        /// timer.
        /// </summary>
        private void savingAsToLocalHandler(object o, DocumentSavingAsEventArgs a)
        {
            m_bsavingToCloud = a.IsSavingAsCentralFile;
            if (!m_bsavingToCloud)
            {
                if (m_savingToLocalTimer != null)
                {
                    m_savingToLocalTimer.Start();
                }
                Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.Operation, "Save Project To Local Cache");
            }
            else
            {
                Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.Operation, "Save Project To A360");
            }
        }

        /// <summary>
        /// Fires after each save-as and records its outcome in m_blocalSavingSucceeded or
        /// m_bSaveToCloudSucceeded. ProcessLocalSaving and ProcessError read these once
        /// SaveAsCloudModel returns.
        /// </summary>
        private void savedAsToLocalHandler(object o, DocumentSavedAsEventArgs a)
        {
            m_bsavingToCloud = a.IsSavingAsCentralFile;

            bool logDataAndSucceed = true;
            try
            {
                JournalUtils.AddGeneralAnalyticsData(m_region, m_currDoc);
                // Refreshes the size from the file at PathName when it exists; otherwise the value
                // set earlier is kept.
                if (File.Exists(m_currDoc.PathName))
                {
                    m_modelSize = new FileInfo(m_currDoc.PathName).Length.ToString();
                }
                Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.ModelSizeInBytes, m_modelSize);
            }
            catch (Exception ex)
            {
                logDataAndSucceed = false;
                JournalUtils.JournalInitializationException(
                    "ExternalEventSaveProjectToA360.Execute",
                    "Exception building LogItem : " + ex.GetType().ToString(),
                    ex
                );
            }

            if (!m_bsavingToCloud)
            {
                if (m_savingToLocalTimer != null)
                {
                    m_savingToLocalTimer.Record();
                    m_savingToLocalTimer.Stop();
                }
                // A non-null value here is what lets ProcessLocalSaving show a result. Any status
                // other than Succeeded counts as a failure.
                m_blocalSavingSucceeded = a.Status == RevitAPIEventStatus.Succeeded;
                try
                {
                    Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.CorrelationId, m_corrId.ToString());
                    JournalUtils.AddTimerAnalyticsData(m_savingToLocalTimer);
                }
                catch (Exception ex)
                {
                    JournalUtils.JournalInitializationException(
                        "ExternalEventSaveProjectToA360.Execute",
                        "Exception building LogItem : " + ex.GetType().ToString(),
                        ex
                    );
                }
            }
            else
            {
                m_bSaveToCloudSucceeded = a.Status == RevitAPIEventStatus.Succeeded;

                try
                {
                    Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.CorrelationId, m_corrId.ToString());

                    if (m_bSaveToCloudSucceeded)
                    {
                        CollaborationProgressDialog.Instance.UpdateStatusTextColor(false);
                        ((Storyboard)CollaborationProgressDialog.Instance.Resources["Spin_Local"]).Begin();
                        if (m_savingTo360Timer != null)
                        {
                            m_savingTo360Timer.Record();
                            m_savingTo360Timer.Stop();
                        }

                        Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.OperationResult, "ok");
                        JournalUtils.AddTimerAnalyticsData(m_savingTo360Timer);
                    }
                }
                catch (Exception ex)
                {
                    JournalUtils.JournalInitializationException(
                        "ExternalEventSaveProjectToA360.Execute",
                        "Exception building LogItem : " + ex.GetType().ToString(),
                        ex
                    );
                    logDataAndSucceed = false;
                }

                // Analytics for the cloud step are sent only when both the analytics calls and the
                // cloud save succeeded.
                if (logDataAndSucceed && m_bSaveToCloudSucceeded)
                {
                    Skyscraper.LogAnalyticsRequest(true);
                }

                // Clearing the flag once the cloud save has reported lets ProcessError tell a
                // later failure in the local save apart from a failure in the cloud save.
                m_bsavingToCloud = false;
            }
        }

        /// <summary>
        /// m_bsavingToCloud is true between a cloud SavingAs and its SavedAs.
        /// m_blocalSavingSucceeded has three states: null when no local save has reported, then
        /// true or false.
        /// </summary>
        bool m_bsavingToCloud = false;
        bool m_bSaveToCloudSucceeded = false;
        bool? m_blocalSavingSucceeded = null;

        /// <summary>
        /// Both timers are created and disposed by Execute. The event handlers check them for null
        /// before use.
        /// </summary>
        LogTimer m_savingTo360Timer = null;
        LogTimer m_savingToLocalTimer = null;

        IProject m_currPrj;
        Document m_currDoc;

        /// <summary>
        /// Parameters come from the SetParameters call in the start-worksharing handler and use the
        /// same positions: 0 is the Document, 1 is the model name and 2 is the IProject.
        /// </summary>
        public void Execute(UIApplication app)
        {
            IDictionary<string, object> externalEventLogItem = ExternalEventMgr.externalEventLogItem;
            bool logDataAndSucceed = true;

            // The timers are assigned to fields inside the using statement so the event handlers
            // fired during SaveAsCloudModel can reach them. Both timers are disposed when the
            // block ends.
            using (
                m_savingToLocalTimer = new LogTimer(externalEventLogItem)) using (
                m_savingTo360Timer = new LogTimer(externalEventLogItem)
            )
            {
                m_savingTo360Timer.Start();

                object[] currentEventParameters =
                    CollaborationProgressDialog.Instance.ExternalEventMgr.GetParameters(
                        ExternalEventTaskType.SaveProjectToA360
                    );
                try
                {
                    m_currDoc = (Document)currentEventParameters[0];
                    m_currPrj = (IProject)currentEventParameters[2];
                    // Subscribing before SaveAsCloudModel lets the handlers see the save-as events
                    // that this call produces. The finally block removes both subscriptions on
                    // every path.
                    m_currDoc.Application.DocumentSavingAs += savingAsToLocalHandler;
                    m_currDoc.Application.DocumentSavedAs += savedAsToLocalHandler;

                    string modelName = (string)currentEventParameters[1];
                    m_corrId = Guid.NewGuid();
                    if (File.Exists(m_currDoc.PathName))
                    {
                        m_modelSize = new FileInfo(m_currDoc.PathName).Length.ToString();
                    }
                    Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.ModelSizeInBytes, m_modelSize);

                    // The hub id and the project id each lose their first two characters and must
                    // then parse as a Guid. Single and Guid.Parse throw when the project does not
                    // have exactly one external service or when an id is malformed, and the
                    // exception goes to ProcessError(Exception).
                    string hubIdNoB =
                        ((string)(
                                (Dictionary<string, object>)m_currPrj.ExternalServices.Single().Data
                            )[Constants.ExternalServicesHubId]).Substring(2);
                    string projectIdNoB = m_currPrj.ExternalServices.Single().Id.Substring(2);
                    string rootFolderId =
                        (string)(
                            (Dictionary<string, object>)m_currPrj.ExternalServices.Single().Data
                        )[Constants.ExternalServicesFolderId];

                    m_region =
                        (string)(
                            (Dictionary<string, object>)m_currPrj.ExternalServices.Single().Data
                        )[Constants.ExternalServicesRegion];

                    m_currDoc.SaveAsCloudModel(
                        Guid.Parse(hubIdNoB),
                        Guid.Parse(projectIdNoB),
                        rootFolderId,
                        modelName
                    );

                    // save async will finish after the local save callback function is called
                    ProcessLocalSaving();
                }
                catch (Exception e)
                {
                    // If the cloud save has not reported success, ProcessError treats the
                    // exception as a cloud failure. After a successful cloud save, it is shown as
                    // a local-cache failure.
                    ProcessError(e);
                }
                finally
                {
                    if (m_currDoc != null)
                    {
                        m_currDoc.Application.DocumentSavingAs -= savingAsToLocalHandler;
                        m_currDoc.Application.DocumentSavedAs -= savedAsToLocalHandler;
                    }

                    // logDataAndSucceed is not changed in this method, so the analytics request is
                    // sent after success and after failure alike.
                    if (logDataAndSucceed)
                    {
                        Skyscraper.LogAnalyticsRequest(true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns without changing the dialog when no local save result has been recorded. On
        /// success it fills the dialog with titles that TruncateName cuts to 10 leading and 10
        /// trailing characters; on failure it goes to ProcessError.
        /// </summary>
        private void ProcessLocalSaving()
        {
            if (!m_blocalSavingSucceeded.HasValue)
            {
                return;
            }

            if (m_blocalSavingSucceeded.Value)
            {
                string modelTitle = TruncateName(m_currDoc.Title, 10, 10);
                string projectTitle = TruncateName(m_currPrj.Name, 10, 10);

                CollaborationProgressDialog.Instance.Status2.Text = Resources.String_CloudModelInitiateSuccess;

                // The single-user wording is chosen by the dialog's static flag, not by parameter
                // 3.
                if (CollaborationProgressDialog.IsSingleUserCloudModel)
                {
                    CollaborationProgressDialog.Instance.Details.Text = string.Format(
                        Resources.String_SingleUserCloudModelUploaded,
                        modelTitle,
                        projectTitle
                    );
                }
                else
                {
                    CollaborationProgressDialog.Instance.Details.Text = string.Format(
                        Resources.String_CloudModelUploaded,
                        modelTitle,
                        projectTitle
                    );
                }

                CollaborationProgressDialog.Instance.UpdateStatusTextColor(false);
                ((Storyboard)CollaborationProgressDialog.Instance.Resources["Present_Results"]).Begin();
                Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.OperationResult, "ok");
            }
            else
            {
                ProcessError();
            }
        }

        /// <summary>
        /// Used when the local save reports failure without an exception. Because ex stays null,
        /// the title and message helpers fall through to the generic failure texts.
        /// </summary>
        private void ProcessError()
        {
            ProcessError(
                (string callersName) =>
                {
                    JournalUtils.JournalInitializationStatus(callersName, "Saving Error");
                }
            );
        }

        /// <summary>
        /// Journals the exception under the caller name that ProcessError picks, and passes the
        /// exception on so the title and message can be chosen from its type.
        /// </summary>
        private void ProcessError(Exception ex)
        {
            ProcessError(
                (string callersName) =>
                {
                    JournalUtils.JournalInitializationException(
                        callersName,
                        ex.GetType().Name + " : ",
                        ex
                    );
                },
                ex
            );
        }

        /// <summary>
        /// Returns the first code found in the message's errors array, or an empty string. Elements
        /// without a code are skipped; for example, {"errors":[{"detail":"x"},{"code":"ERR_A"}]}
        /// gives ERR_A.
        /// </summary>
        private string ParseCDEDetailedError(string message)
        {
            string err_code = string.Empty;

            try
            {
                var json_message = JObject.Parse(message);

                var errors = JArray.Parse(json_message["errors"].ToString());
                foreach (JToken error in errors)
                {
                    //"errors": [ {...} ]
                    var error_obj = (JObject)error;

                    //      "code" : "ERR_AUTODESK_FILE_ATTRIBUTE_MISSING",
                    JToken code = error_obj["code"];
                    if (code != null)
                    {
                        err_code = code.ToString();

                        // Use the first code
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Control reaches here when the message is not JSON, has no errors array, or holds
                // a non-object element before any code; err_code then stays empty.
                JournalUtils.JournalInitializationException(
                    "ParseCDEDetailedError",
                    "Cannot parse string " + message,
                    e
                );
            }

            // An empty result is journalled as well, so a message that fails to parse produces two
            // journal entries. Callers then take their default branch.
            if (err_code.Length == 0)
            {
                JournalUtils.JournalInitializationException(
                    "ParseCDEDetailedError",
                    "Cannot find code in " + message,
                    new FormatException()
                );
            }

            return err_code;
        }

        // Map the exception type to a user message
        private string MapInitializationExceptionToMsg(Exception ex)
        {
            if (ex is Autodesk.Revit.Exceptions.RevitServerUnauthenticatedUserException ||
                ex is Autodesk.Revit.Exceptions.RevitServerUnauthorizedException)
            {
                return Resources.String_Revit_NoAccessToProjectMessage;
            }
            else if (ex is Autodesk.Revit.Exceptions.RevitServerModelAlreadyExistsException)
            {
                return Resources.String_Revit_ModelDuplicatedMessage;
            }
            else if (ex is Autodesk.Revit.Exceptions.RevitServerModelNameBreaksConventionException)
            {
                // The match ignores case because the code is upper-cased first. An empty code from
                // a failed parse takes the default branch.
                string err_code = ParseCDEDetailedError(ex.Message);

                switch (err_code.ToUpperInvariant())
                {
                    case "ERR_ISO_FILE_NAME_DUPLICATED":
                    case "ERR_ISO_FILE_REVISION_EXISTING":
                        return Resources.String_Revit_ModelDuplicatedMessage;

                    case "ERR_REQUIRED_ATTRIBUTE_VALUE_INVALID":
                    case "ERR_ISO_RELATED_ATTRIBUTES_INVALID":
                        return Resources.String_Revit_RequiredAttributeMessage;

                    default:
                        return Resources.String_Revit_NamingConventionFailedMessage;
                }
            }

            return Resources.String_CloudModelInitiateFailureMessage;
        }

        /// <summary>
        /// Picks the dialog title. ERR_ISO_FILE_NAME_INVALID gets the naming title here, while
        /// MapInitializationExceptionToMsg gives it the general naming-convention message. Every
        /// other exception gets the generic failure title. The error detail is parsed again here,
        /// separately from the message mapping.
        /// </summary>
        private string GetErrorMessageTitle(Exception ex)
        {
            if (ex is Autodesk.Revit.Exceptions.RevitServerModelNameBreaksConventionException)
            {
                string err_code = ParseCDEDetailedError(ex.Message);

                switch (err_code.ToUpperInvariant())
                {
                    case "ERR_REQUIRED_ATTRIBUTE_VALUE_INVALID":
                    case "ERR_ISO_RELATED_ATTRIBUTES_INVALID":
                        return Resources.String_Revit_RequiredAttributeTitle;

                    case "ERR_ISO_FILE_NAME_INVALID":
                        return Resources.String_Revit_NamingErrorTitle;

                    default:
                        break;
                }
            }


            return Resources.String_CloudModelInitiateFailure;
        }

        // Process the error, if there is one.
        private void ProcessError(Action<string> action, Exception ex = null)
        {
            bool errorInCloudSaving = m_bsavingToCloud || !m_bSaveToCloudSucceeded;
            if (errorInCloudSaving)
            {
                CollaborationProgressDialog.Instance.ErrorHappened = true;
                CollaborationProgressDialog.Instance.Status2.Text = GetErrorMessageTitle(ex);
                CollaborationProgressDialog.Instance.Fail2.Text = MapInitializationExceptionToMsg(ex);
                CollaborationProgressDialog.Instance.HelpHyperLinkRun.Text =
                    Resources.String_Revit_CloudModelInitiateFailureHelpMessage;
            }
            else if (!m_blocalSavingSucceeded.HasValue)
            {
                CollaborationProgressDialog.Instance.HelpHyperLinkRun.Text =
                    Resources.String_Revit_CloudModelInitiateFailureHelpMessage;
            }
            else if (!m_blocalSavingSucceeded.Value)
            {
                CollaborationProgressDialog.Instance.Status2.Text =
                    Resources.String_CloudModelInitiateSuccess;
            }

            // The storyboard name and the journal caller name follow the same choice, so a local
            // failure is journalled under ExternalEventSaveProjectToLocalCache.Execute.
            var failedStateName = errorInCloudSaving ? "Failed_Cloud" : "Failed_Local_AfterSavingOnCloud";
            var callersName = errorInCloudSaving
                ? "ExternalEventSaveProjectToA360.Execute"
                : "ExternalEventSaveProjectToLocalCache.Execute";

            CollaborationProgressDialog.Instance.UpdateStatusTextColor(false);
            ((Storyboard)CollaborationProgressDialog.Instance.Resources[failedStateName]).Begin();
            // The journal action runs only after the dialog has switched to its failed state.
            action(callersName);
            Skyscraper.AddAnalyticsData(SkyscraperFacetConstants.OperationResult, "ERROR");
        }
    }
}
