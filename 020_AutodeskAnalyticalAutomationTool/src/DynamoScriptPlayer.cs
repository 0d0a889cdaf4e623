using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CoreNodeModels.Input;
using Dynamo.Applications;
using Dynamo.Applications.Models;
using Dynamo.Core;
using Dynamo.Graph.Nodes;
using Dynamo.Graph.Workspaces;
using Dynamo.Models;
using Dynamo.Scheduler;
using Dynamo.Scheduler;
using Dynamo.Nodes;
using DynamoPlayer;
using System.ComponentModel;
using System.Threading.Tasks;
using DynamoPlayerForRevit;
using AddInJournalClient;

namespace Autodesk.AnalyticalAutomationTools
{
    /// <summary>
    /// Only here temporarily until we have a valid appropriate API for running scripts similar to agnostic Script Player.
    /// As such, fairly tied to Revit for now.
    /// </summary>
    internal class DynamoScriptPlayer: RevitPlayerApplication
    {
        private static DynamoScriptPlayer _instance;
        private readonly PlayerAppProcess _appProcess;

        private event AsyncCompletedEventHandler _asyncCompleted;

        /// <summary>
        /// Occurs when execution of a script has been completed.
        /// </summary>
        public event AsyncCompletedEventHandler Completed
        {
            // Only the first subscriber is kept: once a handler is attached, further handlers are
            // ignored until it is removed. Completion is therefore reported to a single listener.
            add
            {
                if (_asyncCompleted == null)
                {
                    _asyncCompleted += value;
                }
            }
            remove { _asyncCompleted -= value; }
        }

        private DynamoScriptPlayer()
        {
            _appProcess = new PlayerAppProcess();
             uiControlledApp = Application.s_uiControlledApplication;
             // The player server is created from the controlled application captured at startup.
             // It is stored only when creation produced a server.
             InitServer(uiControlledApp?.getUIApplication(), default(PlayerServer.Owner));

            if (_playerServer != null)
            {
                PlayerServer.Store( 
                    _playerServer);
            }
        }

        protected override PlayerAppProcess GetPlayerAppProcess()
        {
            return _appProcess;
        }

        protected override void StartPlayListApp(string docName, RevitCommandId commandId)
        {
        }

        /// <summary>
        /// returns an instance of this class
        /// </summary>
        public static DynamoScriptPlayer Instance { get { return _instance ?? (_instance = new DynamoScriptPlayer()); }
        }

        /// <summary>
        /// Starting the Dynamo model for the first time
        /// </summary>
        public void Initialize(UIApplication uiApp)
        {
            // A null application skips the first-time start; later calls restart the model on
            // demand.
            if (uiApp != null)
                StartDynamoModelFirstTime(uiApp);
        }

        /// <summary>
        /// Loads a Dynamo Host or Player Script.
        /// If a script is loaded while another is loaded, the first one is discarded and the new one takes priority.
        /// </summary>
        /// <param name="doc">The GARDENIA document to use</param>
        /// <param name="input">the import object</param>
        public HomeWorkspaceModel OpenGraph(Document doc, DynamoScriptInput input)
        {
            if (doc == null || input == null)
                return null;

            // The model is restarted only when it cannot serve this document; the scheduler mode
            // is not checked here.
            if (DocumentContextRequiresModelRestart(false))
                RefreshDynamoModel(doc, false, true);

            input.LoadScript(doc);

            //This should be a RevitDynamoModel model, but doing this to align to other code's pattern
            return DynamoRevit.RevitDynamoModel?.CurrentWorkspace as HomeWorkspaceModel;
        }

        /// <summary>
        /// Clears all the nodes from the existing graph, if any is loaded
        /// </summary>
        /// <param name="currentWorkspace">the workspace</param>
        /// <param name="scriptPath">The full path to the Dynamo script</param>
        /// <param name="saveBeforeClose">Saves the graph before closing</param>
        public void CloseGraph(HomeWorkspaceModel currentWorkspace, string scriptPath, bool saveBeforeClose = false)
        {
            if (String.IsNullOrEmpty(scriptPath) || currentWorkspace == null)
                return;

            // Saving overwrites the script at scriptPath before the nodes are cleared.
            if (saveBeforeClose)
                currentWorkspace.Save(scriptPath, false, null);

            currentWorkspace.Clear();
        }

        /// <summary>
        /// Retrieves the current value from the passed slider node
        /// </summary>
        /// <param name="currentWorkspace">the workspace</param>
        /// <param name="nodeId">the Guid of the node</param>
        /// <param name="min">Min allowed value on slider</param>
        /// <param name="max">Max allowed value on slider</param>
        public double GetInputDoubleSliderNodeValue(HomeWorkspaceModel currentWorkspace, Guid nodeId, ref double min, ref double max)
        {
            // Callers cannot tell a missing node or workspace from a slider whose value is 0.
            if (currentWorkspace == null || nodeId == Guid.Empty)
                return 0;
            
            // Any node that is not a DoubleSlider returns 0 and leaves min and max unchanged, just
            // as a missing node does.
            if (currentWorkspace.Nodes.Where(node => node.GUID.Equals(nodeId)).FirstOrDefault() is DoubleSlider slider)
            {
                min = slider.Min;
                max = slider.Max;
                return slider.Value;
            }

            return 0;
        }

        /// <summary>
        /// Sets the passed value on the passed node
        /// </summary>
        /// <param name="currentWorkspace">the workspace</param>
        /// <param name="nodeId">Guid of the node</param>
        /// <param name="value">The value.</param>
        public bool SetInputNodeValue(HomeWorkspaceModel currentWorkspace, Guid nodeId, object value)
        {
            if (currentWorkspace == null || nodeId == Guid.Empty || value == null)
                return false;

            var node = currentWorkspace.Nodes.Where(node => node.GUID.Equals(nodeId))
                .FirstOrDefault();

            if (node == null)
                return false;

            string strValue = string.Empty; 

            // Numbers are formatted with the invariant culture so the node always parses "1.5" and
            // never a comma-decimal form such as "1,5".
            if(value is double Dvalue)
                strValue = Dvalue.ToString(CultureInfo.InvariantCulture);
            else if(value is int Ivalue) 
                strValue = Ivalue.ToString(CultureInfo.InvariantCulture);
            else if (value is string SValue)
                strValue = SValue;
            else
            {
                DynamoPlayerLogger.Default?.LogError("Unsupported value type for input node: " + value.GetType());
                return false;
            }
            // Every supported type is passed as a string to the node's "Value" property.
            return node.UpdateValue(new UpdateValueParams("Value", strValue));
        }

        /// <summary>
        /// Opens a file from JSON contents
        /// </summary>
        /// <param name="fileContents">File contents of .dyn to open</param>
        public void OpenFileFromJson(Document doc, string fileContents, bool forceManualExecutionMode = false) 
        {
            if (doc == null)
                return;

            if (DocumentContextRequiresModelRestart(false))
                RefreshDynamoModel(doc, false, true);

            DynamoRevit.RevitDynamoModel?.OpenFileFromJson(fileContents, true);
        }

        /// <summary>
        /// Opens a file from Path
        /// </summary>
        /// <param name="filePath">Path to the .dyn file</param>
        public void OpenFileFromPath(Document doc, string filePath, bool forceManualExecutionMode = false)
        {
            if (doc == null)
                return;

            if (DocumentContextRequiresModelRestart(false))
                RefreshDynamoModel(doc, false, true);

            DynamoRevit.RevitDynamoModel?.OpenFileFromPath(filePath, true);
        }

        /// <summary>
        /// Get the samples folder
        /// </summary>
        public string GetSamplesDirectory(Document doc)
        {
            if (doc == null)
                return String.Empty;

            if (DocumentContextRequiresModelRestart(false))
                RefreshDynamoModel(doc, false, true);

            return DynamoRevit.RevitDynamoModel?.PathManager?.SamplesDirectory;
        }

        /// <summary>
        /// Get the list of Root directories Dynamo has access to when loading the custom node.
        /// </summary>
        public IEnumerable<string> GetNodeDirectories(Document doc)
        {
            if (doc == null)
                return new List<string>();

            if (DocumentContextRequiresModelRestart(false))
                RefreshDynamoModel(doc, false, true);

            return DynamoRevit.RevitDynamoModel?.PathManager?.NodeDirectories;
        }

        /// <summary>
        /// Attempts to add a path as a trusted location
        /// </summary>
        /// <param name="path">Path to add as a trusted location</param>
        public void AddTrustedLocationAsync(Document doc, string path)
        {
            if (doc == null || _dynamoController == null || String.IsNullOrEmpty(path))
                return;

            var folder = new FolderPath() { Path = path };
            // Blocks the calling thread until the trust check completes, although the add itself
            // runs in the background.
            var trustCheck = _dynamoController.PostTrustCheck(folder).Result;

            //If the folder path is already trusted, don't do any more work
            if (!trustCheck.IsTrusted)
            {
                Task trustComplete = Task.Run(() => _dynamoController.PostTrustAdd(folder));

                // Failures of the background add are only logged; the caller is never told whether
                // the path was added.
                _ = trustComplete.ContinueWith(
                   (t) =>
                   {
                       if (t.IsFaulted || t.IsCanceled)
                           DynamoPlayerLogger.Default?.LogError(t.Exception,
                               "Failed to add Path as trusted location");
                   }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Refreshes the Dynamo Model.
        /// </summary>
        /// <param name="doc">Reference to the Document</param>
        /// <param name="automationKey">Reference to the bool</param>
        /// <param name="modelShutDown">Reference to the bool</param>
        private void RefreshDynamoModel(Document doc, bool automationKey, bool modelShutDown)
        {
            if (doc == null)
                return;

            // Journal data drives the restart: it starts without UI and passes the automation and
            // model-shutdown flags as "True" or "False" strings.
            DynamoRevitCommandData data = new DynamoRevitCommandData();
            data.Application = new UIApplication(doc.Application);

            data.JournalData = new Dictionary<string, string>();
            data.JournalData.Add("dynShowUI", "false");
            data.JournalData.Add("dynAutomation", $"{automationKey}");
            data.JournalData.Add("dynModelShutDown", $"{modelShutDown}");

            // A model already running with its UI is never replaced; the refresh is skipped and
            // only an error is logged.
            if(DynamoRevit.RevitDynamoModel?.State == DynamoModel.DynamoModelState.StartedUI)
            {
                DynamoPlayerLogger.Default?.LogError("failed to refresh dynamo model because dynamo is running");
                return;
            }

            DynamoRevit dynamoRevit = new DynamoRevit();
            if (dynamoRevit.ExecuteCommand(data) != Autodesk.Revit.UI.Result.Succeeded)
            {
                DynamoPlayerLogger.Default?.LogError("failed to start dynamo model on startup");
                return;
            }
        }

        /// <summary>
        /// Checks if the Dynamo model can be used with the appropriate document context and on the appropriate model type
        /// or if dynamo model should be restarted
        /// </summary>
        /// <param name="checkProcessMode">Checks Synchronous Mode for the Scheduler</param>
        private bool DocumentContextRequiresModelRestart(bool checkProcessMode = false)
        {
            // True when no model exists, it has not started, or it belongs to a different document
            // context. With checkProcessMode, a synchronous scheduler also counts.
            return (DynamoRevit.RevitDynamoModel == null ||
                    DynamoRevit.RevitDynamoModel.State == DynamoModel.DynamoModelState.NotStarted ||
                    !DynamoRevit.RevitDynamoModel.IsInMatchingDocumentContext ||
                    (checkProcessMode &&
                     DynamoRevit.RevitDynamoModel.Scheduler?.ProcessMode == TaskProcessMode.Synchronous));
        }

        /// <summary>
        /// Opens a Dynamo Host or Player Script and runs it in Synchronous mode.
        /// </summary>
        /// <param name="doc">Reference to the Document</param>
        /// <param name="input">the import object</param>
        /// <returns>Information about the script that was run</returns>
        public GraphInfo RunScriptSynchronously(Document doc, DynamoScriptInput input)
        {
            if (doc == null || input == null)
                return null;
            
            // The synchronous path also restarts the model when the scheduler is in synchronous
            // mode, and passes true as the automation flag. Other callers restart only for a
            // missing, unstarted or mismatched-context model.
            if (DocumentContextRequiresModelRestart(true))
                RefreshDynamoModel(doc, true, true);

            try
            {
                var workspace = OpenGraph(doc, input);
                if (workspace != null)
                {
                    // Takes the first node whose GUID matches the script input node id.
                    var dynNode = workspace.Nodes.Where(x => x.GUID
                        .Equals(input.InputNodeId)).ToList().FirstOrDefault();

                    if (dynNode != null)
                    {
                        if (dynNode is DSModelElementsSelection deElementSelect)
                        {
                            // Ids that no longer resolve to an element in the document are dropped
                            // before the selection is updated.
                            var elements = input.Ids.Select(doc.GetElement).ToList();
                            elements = elements.Where(x => x != null).ToList();
                            deElementSelect.UpdateSelection(elements);
                        }
                        
                        // Parameter values are applied only when the input node was found. A value
                        // that cannot be set is skipped silently, apart from the unsupported-type
                        // log in SetInputNodeValue.
                        if(input.ParamValues != null && input.ParamValues.Any())
                        {
                            foreach(KeyValuePair<DynamoNodeType, object> paramValue in input.ParamValues)
                                SetInputNodeValue(workspace, DynamoScriptIdManager.GetNodeId(paramValue.Key), paramValue.Value);
                        }
                    }

                    workspace.Run();

                    var options = new GraphInfoOptions()
                    {
                        Inputs = false,
                        Outputs = true,
                        Issues = true,
                        Status = true,
                        Dependencies = false,
                        Metadata = false
                    };
                    // Graph info is read before the workspace is cleared, because clearing removes
                    // the output nodes it is built from.
                    var response = GraphInfoFromWorkspace(options, true, workspace);
                    workspace.Clear();

                    // This takes care of freeing up resources being held by the engine. Without this, dynamo script with import instances won't run if repeated consecutively twice or more.
                    RefreshDynamoModel(doc, false, true);

                    //send response
                    return response;
                }   
            }
            catch(Exception e)
            {
                // On any failure the model is refreshed so the next run starts clean; the
                // exception itself is not logged, only a fixed message.
                RefreshDynamoModel(doc, false, true);
                DynamoPlayerLogger.Default?.LogError("Failed to run dynamo script");
            }

            return null;
        }

        /// <summary>
        /// Opens a Dynamo Host or Player Script and runs it in Asynchronous mode.
        /// </summary>
        /// <param name="doc">The GARDENIA Document</param>
        /// <param name="input">the import object</param>
        public void RunScriptAsynchronusly(Document doc, DynamoScriptInput input)
        {
            if (_dynamoController == null || input == null)
                return;
            
            // The target may be null on the newer host call path. The run then does nothing,
            // because both the target and the input value are required.
            var target = input.GetGraphTarget(); //needed only when player path is used, not needed for new host call path
            
            var param = input.GetInputNodeValue(doc); // the node to change before running
            
            if (param != null && target != null)
            {
                // The run is logged to the journal before it starts, so a journal replay shows
                // which value was run.
                JournalWriter.WriteComment("RunScript " + param.Value);
                var runGraphItem = new RunGraph();
                runGraphItem.Target = target;
                runGraphItem.Inputs = new List<NodeValue>() { param };

                try
                {
                    // Journaling is paused for the background run and must be resumed on every
                    // exit path: in the continuation on success or failure, and in the catch below
                    // if starting the task throws.
                    Autodesk.Revit.DB.SupressJournalingTransactions.StopJournaling();
                   Task<GraphResult> JournalingTask = Task.Run<GraphResult>(() => _dynamoController.PostGraphRun(runGraphItem));

                    // The continuation runs on the scheduler captured from the calling thread, so
                    // the completion handler and journal writes happen on that context rather than
                    // on the worker thread.
                    JournalingTask.ContinueWith((t) =>
                    {
                        JournalWriter.WriteComment("RunScript task finished.");
                        string result = null;
                        AsyncCompletedEventArgs args = null;
                        if (t.IsFaulted || t.IsCanceled)
                        {
                            Autodesk.Revit.DB.SupressJournalingTransactions.ResumeJournaling();

                            args = new AsyncCompletedEventArgs(t.Exception, t.IsCanceled, t.AsyncState);
                            DynamoPlayerLogger.Default?.LogError(t.Exception, "Fail to RunScript");
                            JournalWriter.WriteComment("Fail to RunScript." + t.Exception?.ToString());
                        }
                        else
                        {
                            string name = input.InputNodeId.ToString("N",CultureInfo.InvariantCulture);
                            string printText = "Dynamo script with input node " + name + " finished with success.";
                            // Success is written as an asynchronous journal event before
                            // journaling is resumed.
                            JournalWriter.WriteAsyncEvent(printText, () => { }, -1);
                            Autodesk.Revit.DB.SupressJournalingTransactions.ResumeJournaling();
                            if (_asyncCompleted != null)
                            {
                                try
                                {
                                    // Reading the result and serializing it can throw; this is
                                    // caught so that the listener still receives an error in args.
                                    var res = t.Result;
                                    if (res != null)
                                    {
                                        result = res.ToJson();
                                        args = new AsyncCompletedEventArgs(null, t.IsCanceled, t.AsyncState);
                                    }
                                }
                                catch (Exception e)
                                {
                                    args = new AsyncCompletedEventArgs(e, t.IsCanceled, t.AsyncState);
                                    DynamoPlayerLogger.Default?.LogError(e, "Fail to convert GraphResult to Json");
                                }
                            }
                        }
                        // Invoked on every path. On failure, args carries the task exception and
                        // result is null. On success with no listener, or with a null GraphResult,
                        // both result and args stay null.
                        _asyncCompleted?.Invoke(result, args);

                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception e)
                {
                    Autodesk.Revit.DB.SupressJournalingTransactions.ResumeJournaling();
                    DynamoPlayerLogger.Default?.LogError(e, "Fail to RunScript");
                    JournalWriter.WriteComment("Fail to RunScript." + e?.ToString());

                }
            }
        }

        /// <summary>
        /// Looks through the workspace and builds the "FromDynamo" graph information
        /// </summary>
        /// <param name="options">Options for filtering the graph information</param>
        /// <param name="getNodeValues">Set true if node values are needed</param>
        /// <param name="workspace">The Dynamo workspace to read</param>
        private GraphInfo GraphInfoFromWorkspace(GraphInfoOptions options, bool getNodeValues, HomeWorkspaceModel workspace)
        {
            if (workspace == null)
                return null;

            MethodInfo methodInfoDynamoToPlayerNode = null;
            MethodInfo methodInfoGetNodeRole = null;

            // The workflow handlers are loaded by reflection from the player add-in folder under
            // the application base directory. If the file, type or either method is missing, no
            // graph info is produced.
            var assemblyRoot = Path.GetDirectoryName(AppContext.BaseDirectory);
            string myPath = Path.Combine(assemblyRoot, "Addins\\DynamoPlayerForRevit", "DynamoPlayer.Workflows.dll");

            if (File.Exists(myPath))
            {
              Assembly testDllAssembly = Assembly.LoadFrom(myPath);
              if (null != testDllAssembly)
              {
                Type testDllHandler = testDllAssembly.GetType("DynamoPlayer.BasicNodesHandlers");
                if (null != testDllHandler)
                {
                  methodInfoDynamoToPlayerNode = testDllHandler.GetMethod("DynamoToPlayerNode", BindingFlags.Public | BindingFlags.Static);
                  methodInfoGetNodeRole = testDllHandler.GetMethod("GetNodeRole", BindingFlags.Public | BindingFlags.Static);
                }
              }
            }

            if (methodInfoDynamoToPlayerNode == null || methodInfoGetNodeRole == null)
            {
              return null;
            }

            GraphInfo graphInfo = new GraphInfo()
            {
                Name = !String.IsNullOrEmpty(workspace.FileName) ? workspace.Name : "",
                Id = workspace.FileName ?? "json"
            };
            GraphInfo response = graphInfo;

            if (options.Inputs == true || options.Outputs == true || options.Issues == true)
            {
                if (options.Issues.GetValueOrDefault() == true) response.Issues = new List<NodeIssue>();
                if (options.Inputs == true) response.Inputs = new List<Node>();
                if (options.Outputs == true) response.Outputs = new List<Node>();

                foreach (var n in workspace.Nodes)
                {
                    object[] getNodeRoleArgs = { n };
                    // The role is returned as a boxed int and unboxed directly, so the handler
                    // must return an int-compatible value.
                    object boxedNodeRole = methodInfoGetNodeRole.Invoke(null, getNodeRoleArgs);
                    int nodeRole = (int)boxedNodeRole;
                    if (nodeRole == 1) // really "if (nodeRole == NodeRoleType.Output)"
                    {
                        if (options.Outputs == true)
                        {
                          // Argument order must match the handler method signature: node, model,
                          // logger, then the node-values flag.
                          object[] toPlayerNodeArgs = { n, DynamoRevit.RevitDynamoModel,
                              DynamoPlayerLogger.Default, getNodeValues };
                          Node graphNode = methodInfoDynamoToPlayerNode.Invoke(null, toPlayerNodeArgs) as Node;
                          response.Outputs.Add(graphNode);
                        }
                    }
                }
            }
            return response;
        }
    }
}
