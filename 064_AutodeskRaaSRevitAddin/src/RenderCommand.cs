/*
 * Runs Revit's cloud render command. It makes sure the user is signed in and lets them pick 3D
 * views in a dialog. It then exports those views to a temporary SPD file while a progress form
 * runs on its own thread, and hands upload and job submission to a background task. Submitted jobs
 * go into the static JobList, which a one-second DispatcherTimer watches; every 20 seconds the
 * timer starts a thread that asks the service for each job's status in order. When that poller
 * empties the list, the tick handler stops the timer, updates the ribbon, shows a summary balloon
 * and resets the counters. All run state lives in static fields shared by the UI thread, the
 * upload tasks and the poller threads; locker is held while jobs are appended and while the poller
 * walks the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.RaaS.API;
using Autodesk.RaaS.API.RequestResponse;
using Autodesk.RaaS.RevitAddin.Properties;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.SPD;
using Autodesk.Revit.UI;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Windows;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// Pairs a Revit view's element id with its display name. CompareTo orders by ViewName using
    /// string.CompareTo, which uses the current culture, and expects the other object to be a
    /// ViewNameID.
    /// </summary>
    internal class ViewNameID : IComparable
    {
        public ElementId ViewId;
        public string ViewName;
        public bool IsSolarStudy;

        public ViewNameID(ElementId id, string name)
        {
            ViewId = id;
            ViewName = name;
            IsSolarStudy = false;
        }

        public int CompareTo(object obj)
        {
            ViewNameID objVN = obj as ViewNameID;
            return this.ViewName.CompareTo(objVN.ViewName);
        }
    }

    /// <summary>
    /// Data contract for a render request; only members marked DataMember take part in DataContract
    /// serialization.
    /// </summary>
    [DataContract]
    internal class RenderingSettingParams
    {
        [DataMember]
        public string SceneId;

        [DataMember]
        public string UserId;

        [DataMember]
        public string ConsumerServiceKey;

        [DataMember]
        public string ProductVersion;

        [DataMember]
        public int DefaultCameraIndex;

        /// <summary>
        /// Starts as an empty list, so entries can be added without a null check.
        /// </summary>
        [DataMember]
        public List<Rendering> Renderings = new List<Rendering>();
    }

    [DataContract]
    internal class Rendering
    {
        [DataMember]
        public string RenderCameraName;

        [DataMember]
        public RenderingType RenderingType;
    }

    /// <summary>
    /// Id has no DataMember attribute, so a DataContract serializer writes only the two pixel
    /// dimensions and not the Revit element id.
    /// </summary>
    [DataContract]
    internal class RenderResolution
    {
        public ElementId Id;

        [DataMember]
        public int RenderResolutionX;

        [DataMember]
        public int RenderResolutionY;

        public RenderResolution(ElementId id, int w, int h)
        {
            Id = id;
            RenderResolutionX = w;
            RenderResolutionY = h;
        }
    }

    public class RenderCommand
    {
        /// <summary>
        /// True while timer_Tick is attached and the timer is running. Execute checks it so a
        /// second render doesn't attach the handler again, and the tick handler clears it when a
        /// batch finishes.
        /// </summary>
        private static bool HookedAppEvent = false;
        /// <summary>
        /// Jobs still awaiting a final status, in submission order. The poller only ever checks the
        /// head entry, so one unfinished job holds back the ones behind it.
        /// </summary>
        private static List<JobIdNamePair> JobList = new List<JobIdNamePair>();
        private static System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        private static readonly object locker = new object();
        /// <summary>
        /// Set by an upload task after its jobs are submitted. The next tick that sees queued jobs
        /// shows the rendering balloon once and clears the flag.
        /// </summary>
        private static bool ShowNotification = false;
        /// <summary>
        /// Set by an upload task on any exception, cancellation included. timer_Tick combines it
        /// with ThreadRegister and an empty JobList to stop the ribbon animation.
        /// </summary>
        private static bool CaughtException = false;
        private static int ThreadRegister = 0;

        /// <summary>
        /// Set on the poller thread when the queue empties or a status query throws. It is read and
        /// cleared on the UI thread by the next tick.
        /// </summary>
        private static bool FinishedQuery = false;
        private static int CountSuccessRendering = 0;
        private static int CountFailRendering = 0;
        /// <summary>
        /// Set when a finished batch had at least one success. It chooses between showing completed
        /// renderings and hiding the progress control.
        /// </summary>
        private static bool SuccessAtLeastOnce = false;

        private static string ProjectName;
        /// <summary>
        /// SuccessViewName and FailedViewName hold the last job seen completing or failing. The
        /// balloon text names only that view and counts the rest.
        /// </summary>
        private static string SuccessViewName;
        private static string FailedViewName;
        /// <summary>
        /// Ticks of the last status query. Starting at 0 makes the first tick with jobs query at
        /// once, because the gap from tick zero is far over 20 seconds.
        /// </summary>
        private static long LastQueryTickets = 0;
        /// <summary>
        /// Starts true so the first command consults the config. Once it turns false, the first-run
        /// check is skipped for the rest of the session.
        /// </summary>
        private static bool FirstExperience = true;

        /// <summary>
        /// Holds one source per running upload task. Each task's continuation removes its own
        /// entry, and when the pool is empty it tells the shared dialog that all uploads finished.
        /// </summary>
        public static List<CancellationTokenSource> CancellationTokensPool = new List<CancellationTokenSource>();
        public static readonly object poollocker = new object();

        private static UploadingProgressDlg _uploadingProgressDialog = null;
        /// <summary>
        /// Creates the shared dialog in mode 1 on first use, under locker, and reuses it for later
        /// renders. It is separate from the mode 0 form that Execute shows during export.
        /// </summary>
        public static UploadingProgressDlg UploadingProgressDialog
        {
            get
            {
                if (_uploadingProgressDialog != null) return _uploadingProgressDialog;
                lock (locker)
                {
                    _uploadingProgressDialog = new UploadingProgressDlg(1);
                    return _uploadingProgressDialog;
                }
            }
        }

        /// <summary>
        /// Runs on Revit's thread and returns Failed at the first step that cannot go on: sign-in,
        /// an unsaved local file, no 3D views, a dialog closed with false, an unknown view name, an
        /// export error or a missing export file. Succeeded only means the upload task has been
        /// queued; upload, render and status results arrive later through the task and timer_Tick.
        /// </summary>
        public Result Execute(UIApplication application)
        {
            // JALRANIX login
            AdWebServicesBase adInstance = AdWebServicesBase.GetInstance();
            AdWebServicesBaseUI aduiInstance = AdWebServicesBaseUI.GetInstance();
            // Login may show UI. The second state check catches a login call that returned true
            // without leaving a valid session, and any exception during sign-in also ends the
            // command.
            try
            {
                if ((!adInstance.IsLoggedIn()) || (adInstance.IsLoginExpired()))
                {
                    if (!aduiInstance.Login())
                    {
                        return Result.Failed;
                    }
                }

                // if not login, cancel
                if ((!adInstance.IsLoggedIn()) || (adInstance.IsLoginExpired()))
                {
                    return Result.Failed;
                }
            }
            catch (Exception)
            {
                return Result.Failed;
            }

            Autodesk.Revit.ApplicationServices.Application version = application.Application;
            // This runs before the save check, so the first-run prompt can appear even when the
            // command then stops for an unsaved file.
            _CheckFirstExperience(version.VersionNumber);
            // save before render
            string rvtfilepath = application.ActiveUIDocument.Document.PathName;
            bool isModelInCloud = application.ActiveUIDocument.Document.IsModelInCloud;
            // A cloud model may have no local file, so the file-existence check blocks only
            // documents that are not in the cloud.
            bool fileNotExists = !System.IO.File.Exists(rvtfilepath);

            if (!isModelInCloud && fileNotExists)
            {
                MSG.ShowSaveProjectMsg();
                return Result.Failed;
            }

            // export images
            application.Application.WriteJournalComment("Raas: Begin getting view film sizes.", true);
            // The exporter is set up for this document and Revit version before any view is
            // collected or passed to Export3dViews.
            SPDExporter.Initialize(application.ActiveUIDocument.Document, version.VersionNumber);

            // get view list
            RevitAPIHelper helper = new RevitAPIHelper(application);
            // Keyed by view name. Names read back from the dialog's job JSON are looked up here,
            // so a name the dictionary lacks makes the command fail.
            IDictionary<string, ViewNameID> views = helper.GetAll3DViews();
            if (views.Count == 0)
            {
                MSG.ShowErrorMessage(Resources.STR_ERROR_NOVIEW);
                return Result.Failed;
            }

            // renderSetting is passed by ref into the dialog. The same object later picks the
            // image sizes and supplies the resolutions written into the job JSON.
            RenderSetting renderSetting = new RenderSetting();
            renderSetting.ViewsList = views.Values.ToList();

            // The dialog gets the file name with its extension, while the balloon later uses
            // ProjectName without it.
            var projectName = Path.GetFileName(rvtfilepath);
            string theProjectName = projectName;

            // user
            string username = adInstance.GetLoginUserName();
            string versionName = application.Application.VersionName;

            string jobJson;
            string[] selectedViews;
            bool notifyUserByMail;

            application.Application.WriteJournalComment("Raas: Finish preparing views, and start to display render dialog.", true);

            bool? result = ShowRenderDialog(application, ref renderSetting, helper.ActiveRevit3DView, username, theProjectName, versionName,
                out string dialogJobJson, out bool dialogNotifyUserByMail);

            // result is a bool?, so only an explicit false stops here; a null result continues the
            // same way as true.
            if (result == false)
            {
                return Result.Failed;
            }
            else
            {
                application.Application.WriteJournalComment("Raas: Finish displaying render dialog, and start to do view exporting.", true);
                jobJson = dialogJobJson;
                notifyUserByMail = dialogNotifyUserByMail;
                // The selected views come back only inside the job JSON, so their names are parsed
                // out of it and mapped to ids below.
                selectedViews = RetrievedJsonModifier.GetSelectedViewNamesFromJsonString(jobJson);
            }

            List<ElementId> viewIds = new List<ElementId>();
            // Every selected name must exist. A single unknown name stops the whole command rather
            // than skipping that view.
            for (int i = 0; i < selectedViews.Length; i++)
            {
                if (!views.ContainsKey(selectedViews[i]))
                {
                    MSG.ShowErrorMessage(Resources.STR_ERROR_SELECTED_VIEWNAME);
                    return Result.Failed;
                }

                viewIds.Add(views[selectedViews[i]].ViewId);
            }

            // Exporting SPD file
            string rasdbfilepath = Path.GetTempPath();
            // Ticks in the file name give each export its own temp file, so renders started one
            // after another don't write to the same path.
            rasdbfilepath += String.Format(@"Revit2SPD{0}.spd", DateTime.Now.Ticks);
            List<string> notExportedTexture = new List<string>();

            // Start the form in a new thread.
            UploadingProgressDlg uploadDlg = new UploadingProgressDlg(0);
            Thread thread = new Thread(
                delegate()
                {
                    System.Windows.Forms.Application.Run(uploadDlg);
                }
                );
            thread.Start();
            System.Threading.Thread.Sleep(100);

            // export textures of models, only for used resolutions
            renderSetting.getOrCheckImagesizeForSelection(ref viewIds);

            int ret = 0;
            try
            {
                string errorViews = string.Empty;
                // A nonzero code counts as failure below. errorViews lists views with missing
                // textures; with a zero code the user decides whether to go on.
                ret = (int)SPDExporter.Export3dViews(rasdbfilepath, viewIds, ref notExportedTexture, ref errorViews);
                application.Application.WriteJournalComment("Raas: Finish exporting the views which needs to be rendered.", true);

                // check whether need prompt for no texture
                if (ret == 0 && !string.IsNullOrEmpty(errorViews))
                {
                    // need show a message dialog
                    string mess = String.Concat(Resources.STR_MISSTEXTUREDLG_Prompt,
                                            System.Environment.NewLine,
                                            System.Environment.NewLine,
                                            errorViews);

                    System.Windows.Forms.DialogResult dlgResult = System.Windows.Forms.MessageBox.Show(
                        uploadDlg,
                        mess,
                        Resources.STR_MISSTEXTUREDLG_TITLE,
                        System.Windows.Forms.MessageBoxButtons.OKCancel);

                    // if cancel
                    if (dlgResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        // Cancel closes the progress form and ends the command before anything is
                        // uploaded.
                        uploadDlg.Close();
                        return Result.Failed;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the export becomes code -1, so the check below reports it
                // with the same translate error as a bad return code.
                ret = -1;
            }

            // Success needs both a zero code and the exported file on disk. Otherwise the error
            // message shows the code, for example -1 after an exception.
            if (ret != 0 || !System.IO.File.Exists(rasdbfilepath))
            {
                uploadDlg.Close();
                NativeMSG.ShowErrorMsg(Resources.STR_ERROR_TRANSLATE, ret.ToString());
                ret = 0;
                return Result.Failed;
            }

            uploadDlg.Close();

            // Trigger UI update once render button is clicked
            RevitRibbonUIUtils.startRenderInProgressAnimation();
            RevitRibbonUIUtils.updateProgress2Uploading(true);
            RevitRibbonUIUtils.makeRenderProgressVisible();

            //get project Name
            ProjectName = Path.GetFileNameWithoutExtension(rvtfilepath);

            // The shared dialog may still be open from an earlier render that is still uploading;
            // in that case it is only brought to the front.
            if (!UploadingProgressDialog.Visible)
            {
                UploadingProgressDialog.Show();
            }
            else
            {
                UploadingProgressDialog.Activate();
            }

            // Update the resolutions based on the values from the D&R form
            jobJson = RetrievedJsonModifier.SetRenderResolutionToJsonString(jobJson, views, renderSetting);

            // _Render returns at once, because upload and submission run on a task. Execute
            // therefore finishes while the upload is still in progress.
            _Render(username, jobJson, notifyUserByMail, rasdbfilepath);

            // The timer is static and keeps its handler across commands. After a batch finishes,
            // the tick handler clears this flag, so the next render attaches the handler and
            // starts the timer again.
            if (!HookedAppEvent)
            {
                // Hook a progress event for rendering
                timer.Interval = TimeSpan.FromMilliseconds(1000);
                timer.Tick += timer_Tick;
                timer.Start();
                HookedAppEvent = true;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// The render settings dialog, in a method of its own so that the command runs up to it where its window can't load.
        /// </summary>
        private static bool? ShowRenderDialog(UIApplication application, ref RenderSetting renderSetting, string active3DView, string username,
            string projectName, string versionName, out string jobJson, out bool notifyUserByMail)
        {
            OnlineRenderDialogFly dlg = new OnlineRenderDialogFly(application, ref renderSetting, active3DView, username, projectName, versionName);
            // ShowDialog blocks until the window closes. JobJson and NotifyUserByMail are read
            // whatever the result is.
            bool? result = dlg.ShowDialog();
            jobJson = dlg.JobJson;
            notifyUserByMail = dlg.NotifyUserByMail;
            return result;
        }

        /// <summary>
        /// Builds a task that uploads the SPD file, puts the returned URI into the job JSON and
        /// submits it. The task's CancellationTokenSource is registered in CancellationTokensPool
        /// before the task starts. Exceptions stay inside the task: each kind sets CaughtException
        /// and shows its own dialog or message from the worker thread.
        /// </summary>
        private static void _Render(string username, string jobJson, bool notifyUserByMail, string tempPath)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            // The token is also given to the Task constructor. If it is cancelled before the task
            // starts, the body never runs, but the continuation still does.
            Task task = new Task(() =>
            {
                // upload original RAPDB file
                string uploadTimestamp = DateTime.Now.ToString(" yyyy-MM-dd hh-mm-ss-fff");
                try
                {
                    string uri;
                    // The upload runs outside locker, so a long upload doesn't block the status
                    // poller; only the JSON edit and the submission hold the lock.
                    RenderServiceEntry.UploadFile(tempPath, out uri, cts.Token);

                    lock (locker)
                    {
                        // Every occurrence of the placeholder token is replaced with the uploaded
                        // file's URI before the job is submitted.
                        jobJson = jobJson.Replace("$RAASDB_FILEURI", uri);
                        // The submitted jobs are added to the shared JobList. This runs under
                        // the same lock that the status poller holds while it works through the
                        // list.
                        List<JobIdNamePair> newJobs;
                        RenderServiceEntry.Render(jobJson, out newJobs, cts.Token);
                        JobList.AddRange(newJobs);
                    }

                    // Set only after submission succeeds, so the rendering balloon waits until
                    // jobs are in the list.
                    ShowNotification = true;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation through cts ends the task without showing any message.
                    CaughtException = true;
                }
                catch (AuthenticationException)
                {
                    CaughtException = true;
                    NativeMSG.ShowErrorMsg(Resources.STR_ERROR_AUTHEN);
                }
                catch (NetWorkException)
                {
                    CaughtException = true;
                    using (NetWorkErrorDialog errdlg = new NetWorkErrorDialog())
                    {
                        errdlg.ShowDialog();
                    }
                }
                catch (NitrogenException)
                {
                    CaughtException = true;
                    using (ServiceNotWorkErrorDialog errdlg = new ServiceNotWorkErrorDialog())
                    {
                        errdlg.ShowDialog();
                    }
                }
                catch (UploadException)
                {
                    CaughtException = true;
                    NativeMSG.ShowErrorMsg(Resources.STR_ERROR_FILEUPLOAD);
                }
                catch (QuotaUnavailableException)
                {
                    // CaughtException is set to true here to make sure timer tick
                    // event can continue weather or not the quota unavailable is
                    // returned during this or previous uploads.
                    CaughtException = true;

                    using (RenderErrorDlg errDlg = new RenderErrorDlg())
                    {
                        AdWebServicesBase adInstance = AdWebServicesBase.GetInstance();
                        errDlg.UserName = adInstance.GetLoginUserName();
                        errDlg.ShowDialog();
                    }
                }
                catch (Exception)
                {
                    CaughtException = true;
                    NativeMSG.ShowErrorMsg();
                }
            }, cts.Token);

            // The continuation runs however the task ends. It removes this task's token source,
            // and once none are left it tells the shared dialog that all uploads are done.
            task.ContinueWith((t) =>
            {
                CancellationTokensPool.Remove(cts);

                lock (poollocker)
                {
                    if (CancellationTokensPool.Count == 0)
                    {
                        UploadingProgressDialog.CompleteAllThreads();
                    }
                }
            });

            // The source is added before Start, so the continuation always finds its entry in the
            // pool.
            CancellationTokensPool.Add(cts);
            task.Start();
        }

        /// <summary>
        /// Config.CheckFirstExperience returns whether the prompt is still due, along with a file
        /// path. Answering Yes creates the file at that path, and both the catch and the finally
        /// set FirstExperience to false, so even a failed create hides the prompt for this session.
        /// Any other answer leaves the flag true, so the prompt returns on the next command.
        /// </summary>
        private static void _CheckFirstExperience(string versionNumber)
        {
            if (FirstExperience)
            {
                string txtPath;
                FirstExperience = Config.CheckFirstExperience(out txtPath);
                if (FirstExperience)
                {
                    using (FirstExperienceDialog dlg = new FirstExperienceDialog(versionNumber))
                    {
                        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.Yes)
                        {
                            try
                            {
                                System.IO.File.Create(txtPath);
                            }
                            catch (Exception)
                            {
                                FirstExperience = false;
                            }
                            finally
                            {
                                FirstExperience = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread every second while hooked. It first ends the ribbon animation when
        /// an upload has thrown, ThreadRegister is zero and no jobs are queued. While jobs are
        /// queued, it shows the one-time rendering balloon and starts a poller thread at most every
        /// 20 seconds. Once the poller sets FinishedQuery, it stops the timer and reports the
        /// batch.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            // If all exceptions are caught and all threads are done, then end the animation
            if (CaughtException && ThreadRegister == 0 && JobList.Count == 0)
            {
                if (SuccessAtLeastOnce)
                {
                    RevitRibbonUIUtils.viewCompleteRenderings();
                }
                else
                {
                    RevitRibbonUIUtils.makeRenderProgressInvisible();
                }

                RevitRibbonUIUtils.stopRenderInProgressAnimation();
            }

            // Nothing in this block runs until an upload task has submitted jobs.
            if (JobList.Count > 0)
            {
                if (ShowNotification)
                {
                    RevitRibbonUIUtils.updateProgress2Uploading(false);

                    // show notification informing user to check the render gallery for rendering status
                    string msg = "\"" + ProjectName + "\" ";
                    RevitRibbonUIUtils.showBalloon(
                        "RenderingID",
                        Resources.STR_INFO_RENDERING_TITLE,
                        String.Format(Resources.STR_INFO_RENDERING_MSG, msg),
                        Resources.STR_INFO_RENDERING_ACTION,
                        new Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler(RevitRibbonUIUtils.defaultBalloonFunctionsHandler));

                    ShowNotification = false;
                }

                // Query rendering status for every 20 seconds
                long timeNow = DateTime.Now.Ticks;
                // DateTime ticks are 100 ns each. With the last query 25 s ago, TotalSeconds is 25
                // and a new poll starts; at 15 s the tick only waits.
                TimeSpan span = new TimeSpan(timeNow - LastQueryTickets);
                if (span.TotalSeconds > 20)
                {
                    // The time is stored before the thread starts, so ticks over the next 20
                    // seconds start no second poller even while a slow query is still running.
                    LastQueryTickets = timeNow;

                    System.Threading.Thread t = new System.Threading.Thread((ThreadStart)delegate()
                    {
                        try
                        {
                            lock (locker)
                            {
                                // Jobs are checked strictly in order. COMPLETED and FAILED entries
                                // are counted and removed, CANCELLED ones are removed without
                                // being counted, and any other status stops the loop so later jobs
                                // wait for the next poll. For statuses [COMPLETED, still in
                                // progress, COMPLETED], only the first job is removed.
                                while (JobList.Count > 0)
                                {
                                    string jobId = JobList[0].id;
                                    RenderingStatus status;
                                    float progress;
                                    RenderServiceEntry.QueryRenderStatus(jobId, out status, out progress);

                                    if (status == RenderingStatus.COMPLETED)
                                    {
                                        SuccessViewName = JobList[0].name;
                                        CountSuccessRendering++;
                                        JobList.RemoveAt(0);
                                        continue;
                                    }
                                    else if (status == RenderingStatus.FAILED)
                                    {
                                        FailedViewName = JobList[0].name; 
                                        CountFailRendering++;
                                        JobList.RemoveAt(0);
                                        continue;
                                    }
                                    else if (status == RenderingStatus.CANCELLED)
                                    {
                                        JobList.RemoveAt(0);
                                        continue;
                                    }
                                    else
                                    {
                                        // break if one task is not completed
                                        break;
                                    }
                                }

                                // FinishedQuery is raised only once the list is empty; it is acted
                                // on by the UI thread's next tick.
                                if (JobList.Count == 0)
                                {
                                    FinishedQuery = true;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // A failed query also ends polling. The jobs left in JobList are then
                            // cleared by the tick without being counted.
                            FinishedQuery = true;
                        }
                    }
                    );
                    t.Name = "queryrenderingthread";
                    t.Start();
                }
            }

            if (FinishedQuery)
            {
                timer.Stop();
                HookedAppEvent = false;
                FinishedQuery = false;

                // A batch with at least one completed job switches the ribbon to showing completed
                // renderings.
                if (CountSuccessRendering > 0)
                {
                    SuccessAtLeastOnce = true;
                }

                if (SuccessAtLeastOnce)
                {
                    RevitRibbonUIUtils.viewCompleteRenderings();
                }
                else
                {
                    RevitRibbonUIUtils.makeRenderProgressInvisible();
                }

                RevitRibbonUIUtils.stopRenderInProgressAnimation();

                // Three balloons cover the possible outcomes. With no successes and no failures,
                // for example when every job was cancelled, no balloon appears.
                if (CountFailRendering == 0 && CountSuccessRendering > 0)
                {
                    // all succeeded
                    RevitRibbonUIUtils.showBalloon(
                        "RenderComplete",
                        Resources.STR_RENDER_COMPLETE,
                        _GetSuccessRenderingInfo(),
                        Resources.STR_VIEW_IMAGES_NOW,
                        new Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler(RevitRibbonUIUtils.defaultBalloonFunctionsHandler));
                }
                else if (CountFailRendering > 0 && CountSuccessRendering == 0)
                {
                    // all failed
                    RevitRibbonUIUtils.showBalloon(
                        "RenderProblem",
                        Resources.STR_RENDER_PROBLEM,
                        _GetFailedRenderingInfo(),
                        Resources.STR_INFO_LEARNMORE,
                        new Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler(RevitRibbonUIUtils.defaultBalloonFunctionsHandler));
                }
                else if (CountFailRendering > 0 && CountSuccessRendering > 0)
                {
                    // some succeeded and some failed
                    string infoText = _GetSuccessRenderingInfo();

                    // For example, 3 completed and 2 failed gives the success "more" text naming
                    // the last finished view plus 2 others, then a blank line and the failure text
                    // formatted with 2.
                    infoText += "\n\n";
                    infoText += (CountFailRendering == 1) ? Resources.STR_INFO_RENDFAILED_OLNLYONE
                        : String.Format(Resources.STR_INFO_RENDERFAILED_OTHER, CountFailRendering);

                    RevitRibbonUIUtils.showBalloon(
                        "RenderComplete",
                        Resources.STR_RENDER_COMPLETE,
                        infoText,
                        Resources.STR_VIEW_IMAGES_NOW,
                        new Autodesk.Private.InfoCenter.BalloonFunctionClickedEventHandler(RevitRibbonUIUtils.defaultBalloonFunctionsHandler));
                }

                // The list and counters are reset for the next batch, while SuccessAtLeastOnce and
                // CaughtException keep their values.
                JobList.Clear();
                CountFailRendering = 0;
                CountSuccessRendering = 0;
            }
        }

        /// <summary>
        /// Names only the last view that completed and counts the others. One success uses the
        /// single text, two use the "two" text with just the name, and five use the "more" text
        /// with the name and 4.
        /// </summary>
        private static string _GetSuccessRenderingInfo()
        {
            string infoText;
            if (CountSuccessRendering == 1)
            {
                infoText = String.Format(Resources.STR_INFO_RENDERCOMPLETED, SuccessViewName);
            }
            else if (CountSuccessRendering - 1 == 1)
            {
                infoText = String.Format(Resources.STR_INFO_RENDERCOMPLETED_TWO, SuccessViewName);
            }
            else
            {
                infoText = String.Format(Resources.STR_INFO_RENDERCOMPLETED_MORE, SuccessViewName, (CountSuccessRendering - 1));
            }

            return infoText;
        }

        /// <summary>
        /// The same counting as the success message, based on the failure count and the last failed
        /// view's name; with no "two" text for failures, 2 also uses the "more" text.
        /// </summary>
        private static string _GetFailedRenderingInfo()
        {
            string infoText;
            if (CountFailRendering == 1)
            {
                infoText = String.Format(Resources.STR_INFO_RENDERFAILED, FailedViewName);
            }
            else if (CountFailRendering - 1 == 1)
            {
                infoText = String.Format(Resources.STR_INFO_RENDERFAILED_MORE, FailedViewName, (CountFailRendering - 1));
            }
            else
            {
                infoText = String.Format(Resources.STR_INFO_RENDERFAILED_MORE, FailedViewName, (CountFailRendering - 1));
            }

            return infoText;
        }
    }
}
