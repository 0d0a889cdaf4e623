/*
 * Command that highlights the elements associated with the current selection. CanExecute enables
 * it only for a non-family document whose selection keeps at least one reference with an
 * association. While doing so it stores the filtered references in a field that ExecuteImpl reads
 * later, so execution depends on a prior CanExecute. On execution, local counterparts are gathered
 * for one selection-colour highlight. Only when the "Lightbox_Changes" debug mode is set,
 * counterparts inside BIM 360 external data instances are also mapped to viewer ids and
 * highlighted temporarily.
 */
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.LightboxDB;
using System.Collections.Generic;
using System.Linq;
using UIFramework;

namespace Autodesk.LightboxUI
{
    #region "Highlight Coordination Model Association Counterparts"
    internal class HighlightRelationCounterpartsCmd : LBCmdBinding
    {
        /// <summary>
        /// Filled by reference in CanExecuteImpl; ExecuteImpl uses whatever the last evaluation
        /// left there.
        /// </summary>
        private IList<Reference> _selectedReferencesWithAssoc;

        internal HighlightRelationCounterpartsCmd(UIControlledApplication application) :
            base(application, "ID_COORDINATION_HIGHLIGHT_ASSOCIATIONS")
        {
        }

        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool areReferencesWithAssoc = false;
            if ((sender as UIApplication)?.ActiveUIDocument is UIDocument uiDoc && uiDoc.Document != null && !uiDoc.Document.IsFamilyDocument)
            {
                if (uiDoc.Selection is Selection sel)
                {
                    var selectedReferences = sel.GetReferences();
                    if (selectedReferences != null && selectedReferences.Count > 0)
                    {
                        // The helper's return value decides whether the command is enabled, and it
                        // also fills the field with the kept references.
                        areReferencesWithAssoc = Utils.KeepRvtReferencesWithAssociations(uiDoc.Document, selectedReferences, ref _selectedReferencesWithAssoc);
                    }
                }
            }
            args.CanExecute = areReferencesWithAssoc;
        }

        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            if ((sender as UIApplication)?.ActiveUIDocument is UIDocument uiDoc &&
                _selectedReferencesWithAssoc != null && _selectedReferencesWithAssoc.Any())
            {
                var aggregatedRefs2Highlight = new List<Reference>();
                // Collects external highlight requests across all selected references so they are
                // applied in a single call at the end.
                var externalDataHighlightList = new HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData>();
                foreach (var reference in _selectedReferencesWithAssoc)
                {
                    var element = uiDoc.Document?.GetElement(reference.ElementId);
                    if (element != null)
                    {
                        IList<Reference> counterpartElementReferencesLocal = new List<Reference>();
                        // Maps each external data instance element to the set of string ids of its
                        // counterpart objects.
                        var counterpartElementReferencesExternal = new Dictionary<ElementId, HashSet<string>>();
                        RevitAssociationsHelper.GetValidCounterpartsForElement(uiDoc.Document, reference, ref counterpartElementReferencesLocal, 
                            ref counterpartElementReferencesExternal);
                        if (counterpartElementReferencesLocal != null && counterpartElementReferencesLocal.Any())
                        {
                            aggregatedRefs2Highlight.AddRange(counterpartElementReferencesLocal);
                        }
                        // External counterparts are only processed when the "Lightbox_Changes"
                        // debug mode is set, matching the gate on the final highlight.
                        if (counterpartElementReferencesExternal != null && counterpartElementReferencesExternal.Any() &&
                            Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_Changes"))
                        {
                            var bim360DBServer = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer();
                            if (bim360DBServer != null)
                            {
                                // Instances are looked up by element id, so counterparts whose
                                // instance is not in this document are skipped.
                                var edis = ExternalDataTypeManager.GetExternalDataTypeInstances(uiDoc.Document, BIM360ExternalDataTypeServer.Id);
                                if (edis != null && edis.Any())
                                {
                                    var highlightColor = ColorOptions.GetColorOptions().SelectionColor;
                                    foreach (var eleId in counterpartElementReferencesExternal)
                                    {
                                        var instanceId = eleId.Key;
                                        if (edis.TryGetValue(instanceId, out var edi))
                                        {
                                            // Converts the counterpart string ids into viewer
                                            // (LMV) ids; only the ids, not the keys, are used for
                                            // highlighting.
                                            var lmvData = BIM360ExternalDataTypeServer.GetBIM360ExternalDataTypeServer()
                                                .FindLmvIds(edi, eleId.Value, null);
                                            var lmvIdList = lmvData.Values.ToHashSet();
                                            if (lmvIdList != null && lmvIdList.Any())
                                            {
                                                var data = new HighlightHelper.ExternalDataInstanceObjectsHighlightData
                                                {
                                                    InstanceId = instanceId,
                                                    EDI = edi,
                                                    ExternalObjectsLmvIds = lmvIdList,
                                                    ObjectsColor = highlightColor,
                                                };
                                                externalDataHighlightList.Add(data);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // References from different selected elements are appended as they are, so the
                // list can hold repeats.
                if (aggregatedRefs2Highlight != null && aggregatedRefs2Highlight.Any())
                {
                    HighlightHelper.HighlightLocalElementWithSelectionColor(uiDoc.Document, aggregatedRefs2Highlight);
                }
                if (externalDataHighlightList.Any() && Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_Changes"))
                {
                    // An empty element id set is passed, so no additional elements are given for
                    // this call.
                    HighlightHelper.TemporaryHighlightObjects(uiDoc.Document, externalDataHighlightList, new HashSet<ElementId>());
                }
            }
        }
    }
    #endregion "Highlight Coordination Model Association Counterparts"
}
