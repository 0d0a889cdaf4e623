using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Dynamo.Applications;
using Dynamo.Graph.Nodes;
using CoreNodeModels;
using Dynamo.Models;
using Dynamo.Nodes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using DynamoPlayer;
using DynamoPlayerForRevit.Resources;

namespace DynamoPlayerForRevit
{
    /// <summary>
    /// Connects the player host to Revit: forwards document changes to the player, runs queued
    /// player items on idle, and handles interactive selection.
    /// </summary>
    internal class PlayerHostDynamoRevit : PlayerHostDynamo
    {
        readonly UIControlledApplication uiControlledApp;
        UIApplication uiApp;

        DynamoStartOrRestartEvent DynamoStartOrRestartEvent { get; set; }

        Document DynamoModelRevitDocument { get;  set; }

        public PlayerHostDynamoRevit(UIControlledApplication uiControlledApplication, UIApplication uiApplication, IDynamoPlayerLogger<PlayerHostDynamo> logger) : base(null, logger)
        {
            
            uiControlledApp = uiControlledApplication;
            uiApp = uiApplication;
            DynamoStartOrRestartEvent = new DynamoStartOrRestartEvent(this);
           
            //Check if uiControlledApp is nulll to avoid problems in unit tests
            if (uiControlledApp == null)
            {
                LogMessage.Error("No Revit UiControoledApp on startup PlayerHost");
                return;
            }
            uiControlledApp.Idling += OnRevitIdle;
            uiControlledApp.ViewActivated += OnRevitViewActivated;
            uiControlledApp.ControlledApplication.DocumentClosing += OnRevitDocumentClosing;
            uiControlledApp.ControlledApplication.DocumentSavedAs += OnRevitDocumentSaved;
        }
        protected override void RaiseExecutionEvent()
        {
            PlayerAppProcess.WakeUpHost();
        }

        /// <summary>
        /// Only permanent input nodes get interactive selection; other nodes are ignored.
        /// </summary>
        public override void ExecuteNode(NodeModel node)
        {
            //Only nodes which have been permantly set as Input Node will have special interactive selection
            if (!(node.IsInputNode && node.IsSetAsInput))
            {
                return;
            }

            //Elementselection will only select elements in Revit regular design automation
            //for other nodes the API Select method has to be used to activate Interactive selection inside Revit
            if (node is ElementSelection<Element> revitSelectionNode)
            {
                try
                {
                    // Selection errors are logged and the previous results are still pushed to
                    // Revit below.
                    revitSelectionNode.Select(null);
                }
                catch (Exception e)
                {
                    LogMessage.Error("Error during node interactive selection ndoe : " + node.GUID.ToString());
                }
                var selected = revitSelectionNode.SelectionResults;
                if (selected != null)
                {
                    ICollection<ElementId> selectedId = new List<ElementId>();
                    foreach (var e in selected)
                    {
                        if (e != null)
                        {
                            selectedId.Add(e.Id);
                        }
                    }
                    // Mirrors the selection in Revit's UI so the user sees which elements were
                    // picked.
                    uiApp.ActiveUIDocument.Selection.SetElementIds(selectedId);
                }
                return;
            }
            //Use this if the handling of multiple selections
            if (SelectionBaseNodeHandler.Cast(node) is SelectionBaseNodeHandler selectionNodeHandler)
            {
                try
                {
                    selectionNodeHandler.Select(null);
                }
                catch (Exception e)
                {
                    LogMessage.Error("Error during node interactive selection ndoe : " + node.GUID.ToString());
                }
            }
        }

        private void OnRevitDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            // Clearing the stored document makes the next run see a changed context and restart
            // Dynamo.
            if (DynamoModelRevitDocument != null && DynamoModelRevitDocument.Equals(e.Document))
            {
                //file for Dynamo document is closed so set it to null
                DynamoModelRevitDocument = null;
            }
            if (AppProcess?.State == PlayerAppProcess.AppState.Running)
            {
                // An empty name tells the player no document is active.
                SendDocumentName("");
            }
        }

        private void OnRevitDocumentSaved(object sender, DocumentSavedAsEventArgs e)
        {
            var docLongName = e.Document.PathName;
            var docShortName = Path.GetFileName(docLongName);
            SendDocumentName(docShortName);
        }

        private void OnRevitViewActivated(object sender, ViewActivatedEventArgs e)
        {
            if (AppProcess?.State == PlayerAppProcess.AppState.Running)
            {
                var docShortName = "";
                var newView = e.CurrentActiveView;
                if (e.CurrentActiveView != null)
                {
                    var newDoc = true;
                    var oldView = e.PreviousActiveView;
                    // Switching views within the same document sends nothing, to avoid redundant
                    // updates to the player.
                    if (oldView != null && ((Element)oldView).Document.Equals(((Element)newView).Document))
                    {
                        newDoc = false;
                    }
                    if (newDoc)
                    {
                        var docLongName = ((Element)newView).Document.PathName;
                        docShortName = Path.GetFileName(docLongName);
                        if(string.IsNullOrEmpty(docShortName))
                        {
                            docShortName = ResourceMain.Unsaved;
                        }
                        SendDocumentName(docShortName);
                    }
                }
            }
        }
        /// <summary>
        /// Reopens Dynamo if it was closed or executes in headless mode ro show UI.
        /// </summary>
        /// <param name="showUI">Decides if Dynamo UI is shown when the command is executed.</param>
        public void PrepareRevitDynamoModelForExecution(bool showUI)
        {
            //Save document which is executed now to ensure switching the workspaces leads to ExecuteCommand to be executed
            DynamoModelRevitDocument = uiApp.ActiveUIDocument == null ? null : uiApp.ActiveUIDocument.Document;
            
            //Don't execute if there is no active document present.
            if (DynamoModelRevitDocument == null)
            {
                return;
            }
            var journalData = new DynamoRevitCommandData();
            journalData.Application = uiApp;
            journalData.JournalData =
                new Dictionary<string, string>();
            // Asks Dynamo to shut down any existing model before starting, so the new model binds
            // to the current document.
            journalData.JournalData.Add("dynModelShutDown", "true");
            if (showUI)
            {
                journalData.JournalData.Add("dynShowUI", "true");
            } 
            else
            {
                journalData.JournalData.Add("dynShowUI", "false");
            }
            
            var dynamo = new DynamoRevit();
            if ( dynamo.ExecuteCommand(journalData) != Result.Succeeded)
            {
                LogMessage.Error("Dynamo command execution failed");
            }
            // Wakes the player host so the waiting action runs against the freshly prepared model.
            RaiseExecutionEvent();
        }
        /// <summary>
        /// Executes the Dynamo Revit Graph if the model is opened or on a headless workflow and then runs the next playitem
        /// If the active document is different from the one Dynamo was opened last time and the Dynamo UI is closed ( it can't be determined reliably if Dynamo UI was hidden because of const string SHOW_DYNAMO_UI
        /// () it is also required to restart Dynamo
        /// </summary>
        public  void ExecuteNextRevitPlayerItem()
        {
            if (!HasActionWaiting())
            {
                return;
            }
            var modelState = GetDynamoModelState();
            var actionRequiresUI = ActionRequiresUI;
            switch (modelState)
            {
                // A headless model can run the action directly only while still in the same
                // document and when no UI is needed.
                case DynamoModel.DynamoModelState.StartedUIless:
                    //If document context changed or action requires UI show restart Dynamo with UI
                    //else run action in executing Dynamo
                    if (DocumentContextRequiresModelRestart() || actionRequiresUI)
                    {
                        DynamoStartOrRestartEvent.Raise(actionRequiresUI);
                    }
                    else
                    {
                        RunAction();
                    }
                    break;
                case DynamoModel.DynamoModelState.NotStarted:
                    DynamoStartOrRestartEvent.Raise(actionRequiresUI);
                    break;
                case DynamoModel.DynamoModelState.StartedUI:
                    RunAction();
                    break;
                default:
                    LogMessage.Error("Unknown dynamo model state ");
                    break;
            }
        }
        void UpdateDynamoModel()
        {
            //ensure to fetch new model pointer when executing per command
            DynamoModel = DynamoRevit.RevitDynamoModel;
            DynamoViewModel = DynamoRevit.RevitDynamoViewModel;
        }
        private void OnRevitIdle(object sender, IdlingEventArgs e)
        {
            UpdateDynamoModel();
            // The sender is the live UIApplication; the reference is refreshed every idle because
            // the constructor may have received null.
            uiApp = sender as UIApplication;
            if (!HasAction())
            {
                return;
            }
            //raise event to quit any lingering Dynamo executions to startup Dynamo as well
            RaiseExecutionEvent();

            //Dynamo model could be busy
            //if yes, we will return without doing anything
            //and will wait for the Dynamo model to
            //be ready after the next idle.
            if (IsDynamoModelBusy())
                return;

            //at this point we are not doing any more processing
            //for idle, not just because it didn't hit the
            //condition (shown in the snippet above)
            //for running Dynamo for the next control file, but also
            //because now, we are sure that we wont't be accessing
            //any model data, or directly running any dynamo specific code.
            RemovePlayerItemInProgress();

            //Still no active document present
            //To avoid potential runtime errors, we will clear the queue
            //until we reach the next queue state wich should start dyanmo as we had idle event before
            if (uiApp.ActiveUIDocument == null || uiApp.ActiveUIDocument.Document == null)
            {
                //Revit probably in startup so clear queue until next process state directly to Start Dynamo
                RemoveWaitingAction();
            }

            ExecuteNextRevitPlayerItem();

        }
        /// <summary>
        /// Checkes if a resart of Dynamo is required because of context changed.
        /// If a node was set to input node it will be required to restart Dynamo
        /// to make sure the UI App pointer is uodated correctly so the custom
        /// node can Select a different Revit Element
        /// </summary>
        /// <returns></returns>
        bool DocumentContextRequiresModelRestart()
        {
            // A missing model counts as a context mismatch and forces a restart.
            return !(DynamoRevit.RevitDynamoModel?.IsInMatchingDocumentContext == true);
        }

    }
}
