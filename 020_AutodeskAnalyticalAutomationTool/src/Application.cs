/*
 * Wires a Revit add-in at startup. It stores the UI application, creates two command bindings and
 * registers a callback with the analytical automation client manager. It registers the
 * quality-check dock pane only when a debug mode flag is set. One command shows or hides that
 * pane. The other finds a Dynamo script, trusts its folder, lets the user pick analytical members
 * or panels, runs the script asynchronously with their ids and then clears the selection.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using DB = Autodesk.Revit.DB;
using Events = Autodesk.Revit.UI.Events;
using Selection = Autodesk.Revit.UI.Selection;

namespace Autodesk.AnalyticalAutomationTools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Application : IExternalApplication
    {
        /// <summary>
        /// Assigned in OnStartup, so it is null until startup has run.
        /// </summary>
        public static UIControlledApplication s_uiControlledApplication;
        /// <summary>
        /// Filled in OnStartup with one binding per command; nothing in this class reads it
        /// afterwards.
        /// </summary>
        private IList<CommandBindingBase> Commands;
        // Kept as an object, so that the class loads where WPF can't (its pane is a WPF page).
        private object DockPane;

        /// <summary>
        /// The same instance lives as long as the application and is passed to the client manager
        /// in OnStartup.
        /// </summary>
        private AnalyticalAutomationCallback analyticalAutomationCallback = new AnalyticalAutomationCallback();

        public Result OnShutdown(UIControlledApplication application)
        {
            // Uses the same flag as OnStartup, so the pane is only unregistered when startup could
            // have registered it.
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableAnalyticalAutomationQualityTool"))
            {
                UnregisterDockPane();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// If DockPane was never set, the cast gives null and Unregister is skipped.
        /// </summary>
        private void UnregisterDockPane() => (DockPane as UI.AnalyticalQualityChecks)?.Unregister();

        private void RegisterDockPane(UIControlledApplication application)
        {
            var dockPane = new UI.AnalyticalQualityChecks(application);
            // The field is set before Register, so a later unregister can find the pane.
            DockPane = dockPane;
            dockPane.Register();
        }

        public Result OnStartup(UIControlledApplication application)
        {
            s_uiControlledApplication = application;
            Commands = new List<CommandBindingBase>();
            // Each binding gets the application and a command id string through the base
            // constructor.
            Commands.Add(new AnalyticalAutomationConnectivityCheck(application));
            Commands.Add(new AnalyticalToPhysicalRunDynamo(application));
            if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableAnalyticalAutomationQualityTool"))
            {
                RegisterDockPane(application);
            }
            // Registered after the commands and the optional pane, as the last step before
            // reporting success.
            Revit.DB.Structure.AnalyticalAutomationClientManager.GetInstance().RegisterExtModelCallback(analyticalAutomationCallback);
            return Result.Succeeded;
        }
    }

    internal class AnalyticalAutomationConnectivityCheck : CommandBindingBase
    {
        internal AnalyticalAutomationConnectivityCheck(UIControlledApplication application) : 
            base(application, "ID_ANALYTICAL_AUTOMATION_CHECK_TOOLS_PLAYLIST_DYNAMO") { }
       
        protected override void CanExecuteImpl(object obj, Events.CanExecuteEventArgs args)
        {
            // With no open document the command is disabled.
            if (args.ActiveDocument == null)
            {
                args.CanExecute = false;
                return;
            }
            args.CanExecute = true;
        }

        protected override void ExecuteImpl(object obj, Events.ExecutedEventArgs args)
        {
            if (obj is UIApplication uiApp)
            {
                // If no pane is found, the command does nothing.
                DockablePane dockPane = UI.AnalyticalQualityChecks.GetDockPane(uiApp);
                if (dockPane != null)
                {
                    // Toggles the pane: a hidden pane is shown and a visible one is hidden.
                    if (!dockPane.IsShown())
                    {
                        dockPane.Show();
                    }
                    else
                    {
                        dockPane.Hide();
                    }
                }
            }
        }
    }

    internal class AnalyticalToPhysicalRunDynamo : CommandBindingBase, Selection.ISelectionFilter
    {
        internal AnalyticalToPhysicalRunDynamo(UIControlledApplication application) :
            base(application, "ID_ANALYTICAL_TO_PHYSICAL_RUN_DYNAMO") { }

        protected override void CanExecuteImpl(object obj, Events.CanExecuteEventArgs args)
        {
            if (null == args.ActiveDocument)
            {
                args.CanExecute = false;
                return;
            }

            // Reads ActiveView from the active document, and the command is disabled in legend,
            // drafting, schedule and sheet views. Any other view type enables it.
            if (args.ActiveDocument.ActiveView.ViewType.Equals(DB.ViewType.Legend) ||
                args.ActiveDocument.ActiveView.ViewType.Equals(DB.ViewType.DraftingView) ||
                args.ActiveDocument.ActiveView.ViewType.Equals(DB.ViewType.Schedule) ||
                args.ActiveDocument.ActiveView.ViewType.Equals(DB.ViewType.DrawingSheet))
            {
                args.CanExecute = false;
                return;
            }
            args.CanExecute = true;
        }

        protected override void ExecuteImpl(object obj, Events.ExecutedEventArgs args)
        {
            if(!(obj is UIApplication uiApp))
                return;

            // Stops early if the active UI document has no document.
            var doc = uiApp.ActiveUIDocument.Document;
            if (doc == null)
                return;

            var dynamoScriptId = DynamoScriptIdManager.GetScriptId(DynamoScriptType.AnToPhyScript);
            var selectionNodeId = DynamoScriptIdManager.GetNodeId(DynamoNodeType.AnToPhySelectionNode);
            var dynamoScriptPlayer = DynamoScriptPlayer.Instance;
            // The player is initialized with the UI application before the script path is
            // resolved.
            dynamoScriptPlayer.Initialize(uiApp);
            string scriptPath = PathDynamoScriptInput.GetScriptPath(uiApp, dynamoScriptId, selectionNodeId);
            // A missing script file shows a dialog and ends the command before any picking starts.
            if (!File.Exists(scriptPath))
            {
                PathDynamoScriptInput.ShowScriptNotFoundDialog();
                return;
            }
            // The script's folder is added as a trusted location before the script is run.
            dynamoScriptPlayer.AddTrustedLocationAsync(doc, Path.GetDirectoryName(scriptPath));

            // This object acts as the selection filter, so only elements accepted by AllowElement
            // can be picked. Any result that is not a List of references ends the command.
            if (!(uiApp.ActiveUIDocument.Selection.PickObjects(Selection.ObjectType.Element, this,
                Properties.Resources.R144) is List<Reference> references))
                return;

            // For example, three picked references give a list of three element ids.
            var ids = references.Select(elemId => elemId.ElementId).ToList();
            if(ids.Any())
            {
                // Update the node value with the selected element ids
                var dynInput = new PathDynamoScriptInput(scriptPath, ids, selectionNodeId);
                dynamoScriptPlayer.RunScriptAsynchronusly(doc, dynInput);
            }
            else
            {
                // Returning here also skips clearing the selection below.
                PathDynamoScriptInput.ShowNoElementSelectedDialog();
                return;
            }
            // Clear the selection so that it doesn't conflict with other elements in the model which might overlap.
            uiApp.ActiveUIDocument.Selection.SetReferences(new List<Reference>());
            // Adding this just for fail-safe, although the above method is expected to take effect.
            uiApp.ActiveUIDocument.RefreshActiveView();
        }

        public bool AllowElement(DB.Element elem)
        {
            // Only analytical members and analytical panels are accepted.
            var validCategories = new List<DB.BuiltInCategory>
            {
                DB.BuiltInCategory.OST_AnalyticalMember,
                DB.BuiltInCategory.OST_AnalyticalPanel
            };

            // An element with no category is rejected, and its BuiltInCategory is not read.
            return elem.Category != null && validCategories.Contains(elem.Category.BuiltInCategory);
        }

        public bool AllowReference(DB.Reference reference, DB.XYZ position)
        {
            // Rejects every reference, so whether an element can be picked depends only on
            // AllowElement.
            return false;
        }
    }
}
