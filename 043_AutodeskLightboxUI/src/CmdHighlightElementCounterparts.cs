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
    public class CmdHighlightElementCounterparts : IExternalCommand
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
                        GetElementCounterparts(uiDoc, elemRef, ref selectedElements);

                    }
                }
            }
            catch (Exception e)
            {Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message);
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

        /// <summary>
        /// Determine the counterparts Id of input element.
        /// </summary>
        public static void GetElementCounterparts(UIDocument doc, Reference elemRef, ref IList<ElementId> counterpartIds)
        {
            var projId = Autodesk.LightboxDB.RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc.Document);
            IAssociationsRepository assocRepo = LightboxCore.Engine.GetAssociationsRepository(projId);
            IElementsGroupsRepository grRepo = LightboxCore.Engine.GetElementsGroupsRepository(projId);
            var refRepo = LightboxCore.Engine.GetReferencesRepository(projId);
            var associatedIds = new List<String>();

            if (assocRepo == null || grRepo == null || refRepo == null)
                return;

            var elemId = Autodesk.LightboxDB.Utils.GetIdFor_Reference_ToLocalElement(doc.Document, elemRef);

            if (elemId == null || String.IsNullOrEmpty(elemId))
                return;

            var localProjectRefId = LightboxCore.ReferencesRepoHelper.GetLocalProjectReferenceId(projId);
            var reference = LightboxCore.ReferencesRepoHelper.FindReference(projId, localProjectRefId);
            if (null == reference)
            {
                MessageBox.Show("No Lightbox project reference for current Revit model. This might meen that no association has been created in the model!");
                return;
            }
            var associatedIdsToGroup = new List<String>();
            IEnumerable<Association> assocsForId = assocRepo.FindByLocalId(elemId);
            IEnumerable<Association> assocsForRef = assocRepo.FindByExternalId(localProjectRefId, elemId);

            //nested
            IEnumerable<ElementsGroup> elemGroups = grRepo.FindByElemIdAndRefId(elemId, localProjectRefId);
            if (null != elemGroups)
            {
                foreach (ElementsGroup elemGroup in elemGroups)
                {
                    var groupId = elemGroup.Id.ToString();
                    IEnumerable<Association> localAssocs = assocRepo.FindByLocalId(groupId);
                    if (null != localAssocs && localAssocs.Any())
                    {
                        if (null == assocsForId)
                            assocsForId = localAssocs;
                        else
                            assocsForId = assocsForId.Union(localAssocs);
                    }
                    IEnumerable<Association> groupAssocs = assocRepo.FindByExternalId(localProjectRefId, groupId);
                    if (null != groupAssocs && groupAssocs.Any())
                    {
                        if (null == assocsForRef)
                            assocsForRef = groupAssocs;
                        else
                            assocsForRef = assocsForRef.Union(groupAssocs);
                    }
                }
            }
            
            if (assocsForId != null && assocsForId.Any())
            {
                foreach (Association assoc in assocsForId)
                {
                    // Only an association with the local project names host elements on its external side.
                    if (assoc.ReferenceId != localProjectRefId)
                        continue;
                    if (assoc.IsExternalGroup)
                        associatedIdsToGroup.Add(assoc.ExternalId);
                    else
                        associatedIds.Add(assoc.ExternalId);
                }
            }

            if (assocsForRef != null && assocsForRef.Any())
            {
                foreach (Association assoc in assocsForRef)
                {
                    if (assoc.IsLocalGroup)
                        associatedIdsToGroup.Add(assoc.LocalId);
                    else
                        associatedIds.Add(assoc.LocalId);                  
                }
            }

            // Groups
            foreach (var gropuIdStr in associatedIdsToGroup)
            {
                int groupId = -1;
                if (int.TryParse(gropuIdStr, out groupId))
                {
                    var grp = grRepo.FindByGroupId(groupId);
                    if (null != grp)
                        associatedIds.AddRange(grp.ElementIds);
                }
            }

            if (null == associatedIds || !associatedIds.Any())
            {
                MessageBox.Show("Element has no associations!");
                return;
            }

            foreach (var elemIdStr in associatedIds)
            {
                ElementId assocElemId = null;
                if (ElementId.TryParse(elemIdStr, out assocElemId))
                {
                    counterpartIds.Add(assocElemId);
                }
            }
        }
    }
}
#endif
