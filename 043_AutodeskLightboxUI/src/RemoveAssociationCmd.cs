/*
 * Command that removes associations from the selected elements. It is enabled, like the highlight
 * command, only when a non-family document's selection keeps references with associations, and it
 * caches those references for ExecuteImpl. Execution needs a Lightbox project id. With the
 * "Lightbox_Changes" debug mode set, links are removed from the Lightbox repositories; otherwise
 * the analytical-to-physical manager removes each association. Afterwards highlights are cleared,
 * the same references are selected again, and the view and ribbon panels are refreshed.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using Autodesk.LightboxDB;
using Autodesk.LightboxUI.Properties;
using UIFramework;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;

namespace Autodesk.LightboxUI
{
    public class RemoveAssociationCmd : LBCmdBinding
    {
        /// <summary>
        /// Set by reference in CanExecuteImpl and read in ExecuteImpl.
        /// </summary>
        private IList<Reference> _selectedReferencesToRemoveAssoc;

        internal RemoveAssociationCmd(UIControlledApplication application) :
            base(application, "ID_COORDINATION_REMOVE_ASSOCIATION")
        {
        }

        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool isEnabled = false;
            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;
            if (uiDoc != null && !uiDoc.Document.IsFamilyDocument)
            {
                Selection sel = uiApp.ActiveUIDocument.Selection;
                if (sel != null)
                {
                    var selectedReferences = sel.GetReferences();
                    if (selectedReferences != null && selectedReferences.Count > 0)
                    {
                        isEnabled = Utils.KeepRvtReferencesWithAssociations(uiDoc.Document, selectedReferences, ref _selectedReferencesToRemoveAssoc);
                    }
                }
            }
            args.CanExecute = isEnabled;
        }

        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            if (sender is UIApplication uiApp &&
                _selectedReferencesToRemoveAssoc != null 
                && _selectedReferencesToRemoveAssoc.Count > 0
                && uiApp.ActiveUIDocument is UIDocument uiDoc)
            {
                uiDoc.RefreshActiveView();

                // The id is fetched, or created if absent; an empty result means nothing is
                // changed.
                var lbProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                if(!string.IsNullOrEmpty(lbProjectId))
                {
                    if (Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_Changes"))
                    {
                        using (var t = new Transaction(uiDoc.Document, Resources.String_RemoveAssociations))
                        {
                            t.Start();
                            bool deleteLinks = RevitAssociationsHelper.RemoveAssociationsFromLightboxRepos(uiDoc.Document, _selectedReferencesToRemoveAssoc);
                            // The transaction is committed only when removal reports success; a
                            // transaction disposed without Commit is rolled back by Revit.
                            if (deleteLinks)
                            {
                                t.Commit();
                            }
                        }
                    }
                    else
                    {
                        using (var t = new Transaction(uiDoc.Document, Resources.String_RemoveAssociations))
                        {
                            t.Start();
                            var analyticalAssocMgr = AnalyticalToPhysicalAssociationManager
                                .GetAnalyticalToPhysicalAssociationManager(uiDoc.Document);
                            // Without the manager there is no commit, so the transaction rolls
                            // back on dispose.
                            if (analyticalAssocMgr != null)
                            {
                                foreach (var reference in _selectedReferencesToRemoveAssoc)
                                {
                                    // Associations are removed by element id, one call for each
                                    // cached reference.
                                    analyticalAssocMgr.RemoveAssociation(reference.ElementId);
                                }
                                t.Commit();
                            }
                        }
                    }

                    //reseting the highlight(if any)
                    HighlightHelper.ResetAllHighlightForElementsInDocument(uiDoc.Document);

                    //resubmiting the selection
                    uiDoc.Selection.SetReferences(new List<Reference>(_selectedReferencesToRemoveAssoc));

                    // The second refresh shows the cleared highlights and the restored selection.
                    uiDoc.RefreshActiveView();

                    var ribbon = UIFramework.RevitRibbonControl.RibbonControl;
                    // Asks the ribbon to update the panels of the last active context so command
                    // states reflect the changed associations.
                    ribbon.updateProviderPanels(ribbon.LastActiveContext.strProviderIdList);
                }
            }
        }
    }
}
