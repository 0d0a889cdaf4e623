/*
 * Binds this add-in to Revit's built-in command that shows downstream connected phases, so the
 * add-in's handlers decide when the command is enabled and what it does. OnStartup stores the UI
 * application and attaches canExecute and Executed handlers to that command. canExecute enables it
 * only when exactly one analytical node with valid property data is selected, the node is not in
 * the electrical circuits category, and the document is an editable project. Execute opens a
 * transaction, filters the selection through RetrieveSelectedAnalyticalNodes, shows
 * DownstreamNodesDlg for the first match, and commits or rolls back according to the dialog
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI
{
    public class ServerApp : IExternalApplication
    {
        private UIControlledApplication m_revitUIAPP;

        public Result OnShutdown(UIControlledApplication uiApplication)
        {
            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication uiApplication)
        {
            ControlledApplication controlledApplication = uiApplication.ControlledApplication;
            controlledApplication.ApplicationInitialized += AppInitializedHandler;
            // Kept so RetrieveSelectedAnalyticalNodes can reach the active selection later, when
            // Execute runs.
            m_revitUIAPP = uiApplication;

            // If the lookup returns null, no binding is created and neither handler is attached.
            RevitCommandId resizeCommandID = RevitCommandId.LookupCommandId("ID_RBS_SHOW_DOWNSTREAM_CONNECTED_PHASES");
            if (resizeCommandID != null)
            {
                AddInCommandBinding addInCommandBinding = uiApplication.CreateAddInCommandBinding(resizeCommandID);
                if (addInCommandBinding != null)
                {
                    addInCommandBinding.CanExecute += new EventHandler<CanExecuteEventArgs>(canExecute);
                    addInCommandBinding.Executed += new EventHandler<ExecutedEventArgs>(Execute);
                }
            }

            return Result.Succeeded;
        }

        private void AppInitializedHandler(object send, ApplicationInitializedEventArgs evtArgs)
        {
        }

        private void Execute(object obj, ExecutedEventArgs args)
        {
            Document document = args.ActiveDocument;

            // Edits made while the dialog is open belong to this transaction, so the dialog result
            // decides whether they are kept.
            using (Transaction transaction = new Transaction(document, "Update connected phase"))
            {
                transaction.Start();

                List<ElementId> elementIds = RetrieveSelectedAnalyticalNodes(document);
                if (elementIds.Count == 0)
                {
                    return;
                }

                // Only the first filtered id is passed to the dialog, even if several ids pass the
                // filter.
                var downstreamNodesDlg = new DownstreamNodesDlg(document, elementIds.First());
                bool? result = downstreamNodesDlg.ShowDialog();
                // A nullable result means both false and null, such as a dialog closed without a
                // result, lead to a rollback.
                if (result == true)
                {
                    transaction.Commit();
                }
                else
                {
                    transaction.RollBack();
                }
            }
        }

        private void canExecute(object sender, CanExecuteEventArgs e)
        {
            var uiApp = sender as UIApplication;
            if (uiApp == null)
            {
                e.CanExecute = false;
                return;
            }

            var currentDoc = e.ActiveDocument;
            if (currentDoc == null || uiApp.ActiveUIDocument == null)
            {
                e.CanExecute = false;
                return;
            }

            var selIds = uiApp.ActiveUIDocument.Selection.GetElementIds();
            // Selecting no elements or more than one element disables the command.
            if (selIds.Count != 1)
            {
                e.CanExecute = false;
                return;
            }

            ElectricalAnalyticalNode node = currentDoc.GetElement(selIds.First()) as ElectricalAnalyticalNode;
            // Nodes in the electrical circuits category are rejected here, although the Execute
            // filter would accept that category.
            if (node == null || node.Category.BuiltInCategory == BuiltInCategory.OST_ElectricalCircuits)
            {
                e.CanExecute = false;
                return;
            }

            // Missing property data raises an exception instead of disabling the command.
            AnalyticalDistributionNodePropertyData analDisNodePropData = node.GetAnalyticalPropertyData()
                ?? throw new NullReferenceException("AnalyticalDistributionNodePropertyData is null");
            if (analDisNodePropData.IsInAnInvalidState)
            {
                e.CanExecute = false;
                return;
            }

            // Read-only documents and family documents are the last cases that disable the
            // command.
            e.CanExecute = currentDoc != null && !currentDoc.IsReadOnly && !currentDoc.IsFamilyDocument;
        }

        #region Private methods

        /// <summary>
        /// Retrieve the selected analytical nodes
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        private List<ElementId> RetrieveSelectedAnalyticalNodes(Document document)
        {
            // Keeps ids whose element is an analytical node or belongs to the electrical circuits
            // category, and keeps them in selection order.
            return m_revitUIAPP.getUIApplication().ActiveUIDocument.Selection.GetElementIds()
                .Where(id => {
                    var e = document.GetElement(id);
                    return e is ElectricalAnalyticalNode || e.Category.BuiltInCategory == BuiltInCategory.OST_ElectricalCircuits;
                })
                .Select(id => id)
                .ToList();
        }

        #endregion
    }
}
