/*
 * Registers Revit ribbon commands that launch the external Dynamo Player app, and gives each
 * launch its own title, short name and samples folder. OnStartup quits quietly when the player
 * executable is absent. Otherwise it binds CanExecute and Executed for every entry in the command
 * table, hooks closing and idle events, converts Revit's language and creates the player server.
 * When a bound command runs, the base class calls StartPlayListApp. That method looks the command
 * id up in the table, where unknown ids fall back to the first entry, and hands the result to the
 * shared app process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Dynamo.Applications;
using DynamoPlayer;
using DynamoPlayerForRevit.Resources;
using UIFrameworkServices;

namespace DynamoPlayerForRevit
{
    internal class DynamoPlayerApplication : RevitPlayerApplication
    {
        /// <summary>
        /// One process object serves every command, and the base class reads its state to enable
        /// the buttons and to decide whether a click launches a player.
        /// </summary>
        private readonly DynamoPlayerAppProcess _appProcess = new DynamoPlayerAppProcess();
        /// <summary>
        /// Command table keyed by Revit command name. ShortName becomes the player's user-data
        /// subfolder and PathToSamples is relative to the Dynamo samples directory. The first entry
        /// is the fallback for unknown ids and is the only one with an ini key.
        /// </summary>
        private static readonly IEnumerable<DynamoPlayerUICommand> _uiCommands =  new List<DynamoPlayerUICommand>
        {
            new DynamoPlayerUICommand{ Name = "ID_PLAYLIST_DYNAMO", ShortName = "dplayer",
                Title = ResourceMain.DynamoPlayer,
                PathToSamples = @"Revit\DynamoPlayer-8",
                PathToSamplesIniKey = "DefaultSamplesPath"
            },
            new DynamoPlayerUICommand{ 
                Name = "ID_STEEL_PLAYLIST_DYNAMO", 
                ShortName = "dplayersteel", 
                Title = ResourceMain.DynamoPlayerSteelConnections , 
                PathToSamples = @"Revit\SteelConnections"
            },  
            new DynamoPlayerUICommand{ 
                Name = "ID_ANALYTICAL_AUTOMATION_PLAYLIST_DYNAMO", 
                ShortName = "dplayeranalytical", 
                Title = ResourceMain.DynamoPlayerAnalyticalAutomation, 
                PathToSamples = @"Revit\AnalyticalAutomation"
            }
        };

        private string language;
        private string country;
        /// <summary>
        /// Dynamo's samples directory, kept by GetSamplesDirPath once it is non-empty. While it is
        /// empty, each launch also asks the base class to start a Dynamo model first.
        /// </summary>
        private string samplesBasePath;

        protected override PlayerAppProcess GetPlayerAppProcess()
        {
            return _appProcess;
        }

        public override Result OnStartup(UIControlledApplication uiApp)
        {
            // Must run first, because the base call fills uiControlledApp, and the bindings and
            // event hooks below use that field instead of the uiApp parameter.
            base.OnStartup(uiApp);

            // If Dynamo Player is not available, quit quietly.
            var strPlayerApp = DynamoPlayerAppProcess.GetAppPath(uiApp.ControlledApplication.VersionNumber);
            if (!File.Exists(strPlayerApp))
            {
                JournalService.outputComment("Missing Dynamo Player Application expected at : " + strPlayerApp);
                //there is no Dynamo Player installed for this version
                return Result.Succeeded;
            }

            language = "en";
            country = "ENU";
            // A missing command id fails the whole startup before the server is created, and
            // bindings already made for earlier entries stay in place.
            foreach (var uiCommand in _uiCommands)
            {
                var revitCommandId = RevitCommandId.LookupCommandId(uiCommand.Name);
                if (revitCommandId is null)
                {
                    DynamoPlayerLogger.Default?
                        .LogError("Player command not found");
                    return Result.Failed;
                }

                var buttonCmdBinding = uiControlledApp.CreateAddInCommandBinding(revitCommandId);
                buttonCmdBinding.CanExecute += CanExecute;
                buttonCmdBinding.Executed += Executed;
            }

            uiControlledApp.ApplicationClosing += OnRevitClosed;
            uiControlledApp.Idling += OnRevitIdle;

            // Overwrites the defaults above from Revit's UI language, for example German gives de
            // and DE.
            RevitPlayerUtils.ConvertRevitLanguageToISOcodes(uiControlledApp, ref language, ref country);

            // No UIApplication exists yet at startup, so the host is built without one and takes
            // it from the sender of later Idling events.
            InitServer(null);
            PlayerServer.Store(_playerServer);

            return Result.Succeeded;
        }

        /// <summary>
        /// Starts the headless model only while samplesBasePath is unknown. Executed calls this
        /// before StartPlayListApp, so the first launch has a model from which GetSamplesDirPath
        /// can read the samples directory, and later launches skip the start.
        /// </summary>
        protected override void StartDynamoModelFirstTime(UIApplication uiApp)
        {
            if (string.IsNullOrEmpty(samplesBasePath))
            {
                base.StartDynamoModelFirstTime(uiApp);
            }
        }

        protected override void StartPlayListApp(string docName, RevitCommandId commandId)
        {
            // Each value is resolved from the clicked command id, so the three player variants get
            // separate titles, samples folders and user-data folders.
            _appProcess?.StartPlaylistApp(new DynamoPlayerAppProcess.StartParams()
            {
                docname = docName,
                rvtVersion = uiControlledApp.ControlledApplication.VersionNumber,
                lang = language,
                country = country,

                samplesDir = GetSamplesDirPath(commandId),
                title = GetTitle(commandId),
                shortName = GetShortName(commandId)
            });
        }


        /// <summary>
        /// Unknown or null command ids get the first entry's short name and an error log entry, and
        /// GetTitle follows the same pattern for titles.
        /// </summary>
        private string GetShortName(RevitCommandId commandId)
        {
            var commandName = commandId != null ? commandId.Name : string.Empty;
            var uiCommand = _uiCommands.FirstOrDefault(uiCmd => uiCmd.Name == commandName);
            var title = string.Empty;
            if (uiCommand != null)
            {
                title = uiCommand.ShortName;
            }
            else
            {
                title = _uiCommands.First().ShortName;
                DynamoPlayerLogger.Default?.LogError("failed to get title for " + commandName + "...assuming it is Dynamo Player");
            }
            return title;
        }
        private string GetTitle(RevitCommandId commandId)
        {
            var commandName = commandId != null ? commandId.Name : string.Empty;
            var uiCommand = _uiCommands.FirstOrDefault(uiCmd => uiCmd.Name == commandName);
            var title = string.Empty;
            if (uiCommand != null)
            {
                title = uiCommand.Title;
            }
            else
            {
                title = _uiCommands.First().Title;
                DynamoPlayerLogger.Default?.LogError("failed to get title for " + commandName + "...assuming it is Dynamo Player");
            }
            return title;
        }

        private string GetSamplesDirPath(RevitCommandId commandId)
        {
            var commandName = commandId != null ? commandId.Name : string.Empty;
            var uiCommand = _uiCommands.FirstOrDefault(uiCmd => uiCmd.Name == commandName);
            var path = string.Empty;
            if (uiCommand != null)
            {
                path = uiCommand.PathToSamples;

                // The relative path is replaced only by an existing directory read from the
                // DynamoPlayer section of Revit's ini. Because that value is rooted, the
                // Path.Combine at the end returns it unchanged.
                if (!string.IsNullOrEmpty(uiCommand.PathToSamplesIniKey))
                {
                    var iniValue = Autodesk.Revit.ApplicationServices.Application.ReadRevitIniString("DynamoPlayer", uiCommand.PathToSamplesIniKey);           
                    if (Directory.Exists(iniValue))
                    {
                        path = iniValue;
                    }
                    else
                    {   
                        DynamoPlayerLogger.Default?.LogError("Invalid ini samples path for " + commandName);
                    }
                }
            }
            else
            {
                // default for inital value and to prevent null reference error
                path = _uiCommands.First().Name;
                DynamoPlayerLogger.Default?.LogError("failed to get sample scripts path for " + commandName);
            }

            // Read once from the running Dynamo model's path manager and then kept. If no model is
            // running yet it stays empty, and the launch gets an empty samples path.
            samplesBasePath = string.IsNullOrEmpty( samplesBasePath) ? DynamoRevit.RevitDynamoModel?.PathManager?.SamplesDirectory : samplesBasePath;

            if (string.IsNullOrEmpty(samplesBasePath))
            {
                DynamoPlayerLogger.Default?.LogError("failed to compute default samples path for " + commandName);
                return "";
            }

            // For example, the steel command yields the samples directory joined with
            // Revit\SteelConnections.
            return Path.Combine(samplesBasePath, path);
        }
    }
}
