/*
 * Revit add-in that connects two built-in Generative Design commands to the external client
 * launcher. OnStartup reads language and version from Revit and computes the client and samples
 * paths, failing startup if the client is absent. It then binds the commands, hooks Revit events,
 * and initializes and stores the player server. Each command handler sets the launcher's start
 * mode and then hands off to the shared Executed handler. StartPlayListApp decides whether this
 * launcher may occupy the host's app slot before launching with the cached settings. OnShutdown
 * dismisses the server stored at startup.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using UIFrameworkServices;
using DynamoPlayerForRevit;
using DynamoPlayer;
using static DynamoPlayer.PlayerServer;

namespace GenerativeDesignForRevit
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class GenerativeDesignForRevitApplication : RevitPlayerApplication
    {
        /// <summary>
        /// One launcher for the add-in's lifetime. OnStartup fills its paths, and the command
        /// handlers flip its CreateStudy flag.
        /// </summary>
        private readonly GenerativeDesignForRevitAppProcess _appProcess = new GenerativeDesignForRevitAppProcess();

        /// <summary>
        /// Forwarded as --hostProductName on every launch.
        /// </summary>
        private readonly string _hostProductName = "RVT"; // HostProductName

        // inject settings from Revit
        private string _language, _country, _versionNumber, _versionBuild;

        /// <summary>
        /// Gives the base class this same single launcher instance.
        /// </summary>
        protected override PlayerAppProcess GetPlayerAppProcess() => _appProcess;

        public override Result OnStartup(UIControlledApplication uiApp)
        {
            // Call base class
            base.OnStartup(uiApp);

            // init - injected functions that rely on Revit API

            // Replicating what Revit does internally, because the ControlledApplication language
            // will always return the user interface language, regardless of the "Language" setting.

            _language = "en"; // default values
            _country = "US";
            // The defaults are passed by ref, so they survive if the converter leaves them
            // unassigned.
            RevitPlayerUtils.ConvertRevitLanguageToISOcodes(uiApp, ref _language, ref _country);
            // The version selects the client install, samples, Dynamo packages and user data
            // folders.
            _versionNumber = uiApp.ControlledApplication.VersionNumber;
            _versionBuild = uiApp.ControlledApplication.VersionBuild;

            var ver = _versionNumber;

            var pf64 = Environment.ExpandEnvironmentVariables("%ProgramW6432%");  // NOT Environment BUG 12636
            // With version "2024" this gives <Program Files>\Autodesk\GARDENIAGenerativeDesign
            // 2024\GenerativeDesignClient\GenerativeDesign.exe, so each host version needs its own
            // matching install.
            _appProcess.AppPath =  Path.Combine(pf64, "Autodesk", $"GARDENIAGenerativeDesign {ver}", "GenerativeDesignClient", "GenerativeDesign.exe");
            
            // Returning Failed here skips the command bindings, event hooks and server
            // initialization below.
            if (!File.Exists(_appProcess.AppPath))
            {
                JournalService.outputComment($"Missing Generative Design Application expected at : {_appProcess.AppPath}");
                return Result.Failed;
            }

            var allUsers = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            _appProcess.SamplesPath = Path.Combine(allUsers, "Autodesk", "AECGD", "Revit", $"Samples {ver}");
            // Only journaled; startup continues, and the launcher logs it again at launch time.
            if (!File.Exists(_appProcess.SamplesPath))
            {
                // Telemetry
                JournalService.outputComment($"Generative Design samples not found at : {_appProcess.SamplesPath}"); 
            }

            // Each command is bound only if Revit resolves its id. A missing one is journaled, and
            // the other is still bound.
            var studyCommandId = RevitCommandId.LookupCommandId("ID_GENERATIVE_DESIGN_EXPLORE_OUTCOMES");
            if (studyCommandId == null)
            {
                JournalService.outputComment("Explore outcomes command not found");
            }
            else
            {
                var binding = uiControlledApp.CreateAddInCommandBinding(studyCommandId);
                // Both commands share CanExecute and differ only in the Executed handler, which
                // sets the start mode.
                binding.CanExecute += CanExecute;
                binding.Executed += ExecutedExploreOutcomes;
            }

            var designerCommandId = RevitCommandId.LookupCommandId("ID_GENERATIVE_DESIGN_CREATE_STUDY");
            if (designerCommandId == null)
            {
                JournalService.outputComment("Create study command not found");
            }
            else
            {
                var binding = uiControlledApp.CreateAddInCommandBinding(designerCommandId);
                binding.CanExecute += CanExecute;
                binding.Executed += ExecutedCreateStudy;
            }

            uiControlledApp.ApplicationClosing += OnRevitClosed;
            uiControlledApp.Idling += OnRevitIdle;

            // Initialize the player server -- this host (and named pipe) cannot change after this point.
            // When this changes in DynamoPlayer, these docname parameter will evaporate
            InitServer(null, Owner.Revit);
            // The same _playerServer reference is later passed to Dismiss in OnShutdown.
            PlayerServer.Store(_playerServer);

            return Result.Succeeded;
        }

        public override Result OnShutdown(UIControlledApplication uiApp)
        {
            PlayerServer.Dismiss(_playerServer);
            return base.OnShutdown(uiApp);
        }

        protected override void StartPlayListApp(string docName, RevitCommandId commandId)
        {
            // Three cases. If the host already holds this launcher, it launches. If the host holds
            // none or a terminated process, this launcher is installed, then it launches. If the
            // host holds another live process, it returns without launching.
            var nonNullAppProcess = GetPlayerAppProcessFromHost();
            if (nonNullAppProcess != _appProcess)
            {
                if (nonNullAppProcess == null || nonNullAppProcess.State == PlayerAppProcess.AppState.Terminated)
                {
                    // A host that isn't PlayerHostDynamo keeps its slot unchanged, but the launch
                    // below still proceeds.
                    if (_playerServer?.PlayerHost is PlayerHostDynamo playerHost)
                    {
                        playerHost.AppProcess = _appProcess;
                    }
                }
                else
                {
                    return;
                }
            }

            // An empty id makes StartPlaylistApp omit --hostSessionId.
            var adpSessionId = ADPInformation.SessionId();
            _appProcess?.StartPlaylistApp(docName, _language, _country, _versionNumber, adpSessionId, _versionBuild, _hostProductName);
        }

        private void ExecutedCreateStudy(object sender, ExecutedEventArgs e)
        {
            // Set before delegating so the next launch uses --startMode="createStudy".
            _appProcess.CreateStudy = true;
            Executed(sender, e);
        }

        private void ExecutedExploreOutcomes(object sender, ExecutedEventArgs e)
        {
            // Cleared so a preceding Create Study doesn't carry over; the launch uses
            // "exploreResults".
            _appProcess.CreateStudy = false;
            Executed(sender, e);
        }
    }
}
