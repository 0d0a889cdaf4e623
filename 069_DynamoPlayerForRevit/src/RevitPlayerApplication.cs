/*
 * Base Revit external application that builds the Dynamo player server stack once, keeps the
 * player command's enabled state in step with the external player process, and ends that process
 * when Revit closes. Executed first makes sure a headless Dynamo model exists, then asks the
 * subclass to launch the playlist app when no player process is running. CanExecute and
 * OnRevitIdle both read the process state through the server's host. InitServer has to run before
 * that state can be read, because GetPlayerAppProcessFromHost returns null while _playerServer is
 * null.
 */
using Dynamo.Applications;
using Dynamo.Models;
using System.IO;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Input;
using DynamoPlayer;
using DynamoPlayerForRevit.Resources;

namespace DynamoPlayerForRevit
{
    public abstract class RevitPlayerApplication : IExternalApplication
    {
        protected PlayerServer _playerServer;
        protected DynamoController _dynamoController;
        /// <summary>
        /// Set after a launch, so that a later idle event seeing the process terminated refreshes
        /// command availability once.
        /// </summary>
        bool triggerPlayerButtonUpdate;
        protected UIControlledApplication uiControlledApp;

        protected RevitPlayerApplication()
        {
        }

        protected void OnRevitIdle(object sender, IdlingEventArgs e)
        {
            // Only after a requested launch whose process has since ended is WPF asked to re-query
            // CanExecute, which re-enables the button. The flag is then cleared, so later idle
            // events do nothing.
            if (triggerPlayerButtonUpdate
                && GetPlayerAppProcessFromHost()?.State == PlayerAppProcess.AppState.Terminated)
            {
                CommandManager.InvalidateRequerySuggested();
                triggerPlayerButtonUpdate = false;
                return;
            }
        }
        /// <summary>
        /// Creates the host, workflow manager, controller and server only on the first call and
        /// returns true. Later calls return false and keep the existing objects.
        /// </summary>
        protected bool InitServer(object sender, PlayerServer.Owner startedBy = PlayerServer.Owner.Revit)
        {
            if (_playerServer == null)
            {
                UIApplication uiApp = sender as UIApplication;
                var host = new PlayerHostDynamoRevit(uiControlledApp, uiApp, new DynamoPlayerLogger<PlayerHostDynamoDefault>());
                host.AppProcess = GetPlayerAppProcess();
                var workflowManager = new DynamoModelWorkflows(host, new DynamoPlayerLogger<DynamoModelWorkflows>());
                _dynamoController = new DynamoController(new DynamoControllerImplementation(host, workflowManager, new DynamoPlayerLogger<DynamoControllerImplementation>()));
                DynamoPlayerLogger.Initialize(host);
                _playerServer = new PlayerServer(host, new DynamoPlayerLogger<PlayerServer>(), _dynamoController);
                // The port returned by starting the server is stored on the app process, so the
                // launched player can connect back to it.
                host.AppProcess.Port = _playerServer.Start(startedBy);
                return true;
            }
            return false;
        }

        protected void Executed(object sender, ExecutedEventArgs e)
        {
            StartDynamoModelFirstTime(sender as UIApplication);

            // A missing server or host yields null rather than Terminated, so no launch happens
            // before InitServer has run.
            if (GetPlayerAppProcessFromHost()?.State == PlayerAppProcess.AppState.Terminated)
            {
                var docLongName = e.ActiveDocument.PathName;
                var docShortName = Path.GetFileName(docLongName);
                // An unsaved document has no file name in PathName, so the localized unsaved text
                // is used as the document name.
                if(string.IsNullOrEmpty(docShortName))
                {
                    docShortName = ResourceMain.Unsaved;
                }
                StartPlayListApp(docShortName, e.CommandId);
                triggerPlayerButtonUpdate = true;
            }
        }

        protected abstract void StartPlayListApp(string docName, RevitCommandId commandId);

        protected void CanExecute(object sender, CanExecuteEventArgs e)
        {
            if (e.ActiveDocument == null)
            {
                //inhibits button clicks when no document open
                e.CanExecute = false;
                return;
            }

            // Enabled only when the server exists and no player process is running, so a second
            // player cannot be started while one is open.
            if (_playerServer != null && GetPlayerAppProcessFromHost()?.State == PlayerAppProcess.AppState.Terminated)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Start an empty Dynamo Model in to prevent Revit from freezing when
        /// Player initiated its first wake up event on Revit
        /// </summary>
        protected virtual void StartDynamoModelFirstTime(UIApplication uiApp)
        {
            // Starts Dynamo without UI (dynShowUI false) when no model exists or it has not
            // started yet; a failed command is logged and stops here.
            if(DynamoRevit.RevitDynamoModel == null || DynamoRevit.RevitDynamoModel.State == DynamoModel.DynamoModelState.NotStarted)
            {
                var journalData = new DynamoRevitCommandData();
                journalData.Application = uiApp;
                journalData.JournalData =
                    new Dictionary<string, string>();
                journalData.JournalData.Add("dynShowUI", "false");

                var dynamo = new DynamoRevit();
                if (dynamo.ExecuteCommand(journalData) != Result.Succeeded)
                {
                    DynamoPlayerLogger.Default?.LogError("failed to start dynamo model on startup");
                    return;
                }
            }
            
            // A successful command can still leave the model missing or not started; that case is
            // only logged.
            if (DynamoRevit.RevitDynamoModel == null || DynamoRevit.RevitDynamoModel.State == DynamoModel.DynamoModelState.NotStarted)
            {
                // we could not create the DynamoModel
                DynamoPlayerLogger.Default?.LogError("model not properly started at startup");
                return;
            }
        }

        protected void OnRevitClosed(object sender, ApplicationClosingEventArgs closingArgs)
        {
            // With no server both calls are no-ops, because the null-conditional skips Terminate.
            if (GetPlayerAppProcessFromHost()?.State != PlayerAppProcess.AppState.Terminated)
            {
                GetPlayerAppProcessFromHost()?.Terminate();
            }
        }

        public virtual Result OnStartup(UIControlledApplication uiApp)
        {   
            // The controlled application is taken from DynamoRevitApp, not from the uiApp
            // parameter.
            uiControlledApp = DynamoRevitApp.UIControlledApplication;
            return Result.Succeeded;
        }

        public virtual Result OnShutdown(UIControlledApplication uiApp)
        {
            // Try to shutdown cleanly
            (_playerServer?.PlayerHost as PlayerHostDynamo)?.HandleHostShutdown();
            return Result.Succeeded;
        }

        protected abstract PlayerAppProcess GetPlayerAppProcess();

        protected PlayerAppProcess GetPlayerAppProcessFromHost()
        {
            // Null when no server exists or its host is not a PlayerHostDynamo.
            return (_playerServer?.PlayerHost as PlayerHostDynamo)?.AppProcess;
        }
    }
}
