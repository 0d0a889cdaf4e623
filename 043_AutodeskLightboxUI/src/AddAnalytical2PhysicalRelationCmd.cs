/*
 * Binds a Revit command to linking analytical elements with physical ones through Revit's
 * AnalyticalToPhysicalAssociationManager. CanExecuteImpl caches the single selected reference when
 * it passes the analytical/physical filter, and ExecuteImpl only acts on that cached reference, so
 * the check must have enabled the command first. Execution lets the user pick more elements with
 * the starting one preselected and sorts the picks into physical and analytical sets. It makes
 * sure the starting element is in the analytical set and adds the association in one transaction.
 * Finally it restores the selection to the starting element.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Windows;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using View = Autodesk.Revit.DB.View;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Implements the AddAnalytical2PhysicalRelation command
    /// </summary>
    internal class AddAnalytical2PhysicalRelationCmd : LBCmdBinding
    {
        /// <summary>
        /// Written only by CanExecuteImpl when the command is enabled and never cleared, so
        /// ExecuteImpl works on whichever element last enabled the command.
        /// </summary>
        private Reference _selectedReference;

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="application"></param>
        internal AddAnalytical2PhysicalRelationCmd(UIControlledApplication application) :
          base(application, "ID_COORDINATION_ADD_LOCAL_ASSOCIATION")
        {
        }

        /// <summary>
        /// Overrides the CanExecute method
        /// </summary>
        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool bEnableCommand = false;
            // no danger of open doc when building association. think family editor cases
            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;
            // The command stays disabled in family documents and while the debug mode flag for the
            // old analytical model is set.
            if (null != uiDoc?.Document &&
              !uiDoc.Document.IsFamilyDocument &&
              !Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("EnableOldAnalyticalModel"))
            {
                Selection selection = uiDoc.Selection;
                if (null != selection)
                {
                    var references = selection.GetReferences();
                    // Exactly one selected reference is required; zero or several leave the
                    // command disabled.
                    if (1 == references.Count)
                    {
                        List<Reference> curSelection = references.ToList();
                        var selectedReference = curSelection.First();
                        Element selectedElement = uiDoc.Document.GetElement(selectedReference.ElementId);
                        if (null != selectedElement)
                        {
                            // Enabling and caching both depend on the filter accepting the
                            // element. A rejected element leaves any earlier cached reference in
                            // place.
                            bEnableCommand = new AnalyticalPhysicalSelectionFilter(true,
                              false).AllowElement(selectedElement);
                            if (bEnableCommand)
                                _selectedReference = selectedReference;
                        }
                    }
                }
            }

            args.CanExecute = bEnableCommand;
        }

        /// <summary>
        /// Overrides the Execute method
        /// </summary>
        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;
            if (null != _selectedReference && null != uiDoc)
            {
                var preSelectedRefs = new List<Reference>();
                preSelectedRefs.Add(_selectedReference);

                // The filter receives the starting element's id. The starting reference is passed
                // as preselection, so it shows as already picked.
                var refs = uiDoc.Selection.PickObjects(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(true, true, true, null, _selectedReference.ElementId), Resources.String_PickElements, preSelectedRefs);
                var analyticalElements = new HashSet<ElementId>();
                var physicalElements = new HashSet<ElementId>();
                bool foundFromReference = false;
                if (null != refs)
                {
                    foreach (var aRef in refs)
                    {
                        // Physical is tested first, so an id both checks accept lands in the
                        // physical set. Ids that pass neither check are dropped.
                        if (AnalyticalToPhysicalAssociationManager.IsPhysicalElement(uiDoc.Document, aRef.ElementId))
                        {
                            physicalElements.Add(aRef.ElementId);
                        }
                        else if (AnalyticalToPhysicalAssociationManager.IsAnalyticalElement(uiDoc.Document, aRef.ElementId))
                        {
                            analyticalElements.Add(aRef.ElementId);
                            if (!foundFromReference && aRef.ElementId == _selectedReference.ElementId)
                                foundFromReference = true;
                        }
                    }
                }

                // Adds the starting element to the analytical set whenever the loop did not put it
                // there, for example when the user deselected it during the pick.
                if (!foundFromReference)
                    analyticalElements.Add(_selectedReference.ElementId);

                using (var trans = new Transaction(uiDoc.Document, Resources.String_Analytical2PhysicalRelation))
                {
                    trans.Start();
                    AnalyticalToPhysicalAssociationManager analyticalToPhysicalAssociationManager =
                       AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(uiDoc.Document);
                    // Commit happens only when the manager exists. Otherwise the using block
                    // disposes the started transaction and Revit rolls it back.
                    if (analyticalToPhysicalAssociationManager != null)
                    {
                        analyticalToPhysicalAssociationManager.AddAssociation(analyticalElements, physicalElements);
                        trans.Commit();
                    }
                }

                // Restores the selection to the starting element and redraws so the view matches
                // it.
                uiDoc.Selection.SetReferences(new List<Reference>() { _selectedReference });
                uiDoc.RefreshActiveView();
            }
        }
    }
}
