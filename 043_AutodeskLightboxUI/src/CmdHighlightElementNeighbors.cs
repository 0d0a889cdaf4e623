#if UPGRADE
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using Reference = Autodesk.Revit.DB.Reference;

namespace Autodesk.LightboxUI
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CmdHighlightElementNeighbors : IExternalCommand
    {
        #region IExternalCommand Members

        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            IList<ElementId> selectedElements = new List<ElementId>();
            try
            {
                Reference elemRef = uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, "Select an element of the association to show its neigbors.");
                if (null != elemRef)
                {
                    Element elem = uiDoc.Document.GetElement(elemRef);
                    if (null != elemRef)
                    {
                        var projId = Autodesk.LightboxDB.RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                        IAssociationsRepository assocRepo = LightboxCore.Engine.GetAssociationsRepository(projId);
                        IElementsGroupsRepository grRepo = LightboxCore.Engine.GetElementsGroupsRepository(projId);
                        var refRepo = LightboxCore.Engine.GetReferencesRepository(projId);

                        if (assocRepo != null && grRepo != null && refRepo != null)
                        {
                            selectedElements.Add(elemRef.ElementId);
                            var elemId = Autodesk.LightboxDB.Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, elemRef);
                            if (elemId != null && !String.IsNullOrEmpty(elemId))
                            {
                                var localProjectRefId = LightboxCore.ReferencesRepoHelper.GetLocalProjectReferenceId(projId);
                                var reference = LightboxCore.ReferencesRepoHelper.FindReference(projId, localProjectRefId);
                                if (null != reference)
                                {
                                    IEnumerable<ElementsGroup> elemGroups = grRepo.FindByElemIdAndRefId(elemId, localProjectRefId);
                                    if (null != elemGroups)
                                    {
                                        foreach (ElementsGroup elemGroup in elemGroups)
                                        {
                                            IEnumerable<Association> assocsForId = assocRepo.FindByLocalId(elemGroup.Id.ToString());
                                            IEnumerable<Association> assocsForRef = assocRepo.FindByExternalId(localProjectRefId, elemGroup.Id.ToString());                               

                                            List<Association> associatedIdsToGroup = new List<Association>();
                                            if (assocsForId != null && assocsForId.Any())
                                            {
                                                foreach (Association assoc in assocsForId)
                                                {
                                                    if (assoc.IsLocalGroup)
                                                        associatedIdsToGroup.Add(assoc);
                                                }
                                            }

                                            if (assocsForRef != null && assocsForRef.Any())
                                            {
                                                foreach (Association assoc in assocsForRef)
                                                {
                                                    if (assoc.IsExternalGroup)
                                                        associatedIdsToGroup.Add(assoc);
                                                }
                                            }

                                            if (null != associatedIdsToGroup && associatedIdsToGroup.Any())
                                            {
                                                foreach (string elId in elemGroup.ElementIds)
                                                {
                                                    if (elId == elemId)
                                                        continue;
                                                    ElementId elementId = ElementId.Parse(elId);
                                                    if (elementId > ElementId.InvalidElementId)
                                                        selectedElements.Add(elementId);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("No Lightbox project reference for current Revit model. This might meen that no association has been created in the model!");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Normal way of exiting pick loop.
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn( e.Message);
            }


            if (selectedElements.Count > 0)
            {
                uiDoc.Selection.SetElementIds(selectedElements);
            }
            else
            {
                MessageBox.Show("Could not find any counterpart.", "Lightbox");
            }
            return Result.Succeeded;
        }
        #endregion

    }
}
#endif
