/*
 * Lets the user pick any element, then pick some of its current counterparts, and deletes the
 * associations between the element and those picks from the project's association repository. The
 * repository work runs in a unit of work nested inside a Revit transaction. The unit of work is
 * committed first, and the transaction only if at least one association was actually removed.
 * Exceptions, including a cancelled pick, become a debug warning, and the command reports success.
 */
using Autodesk.LightboxDB;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using LightboxCoreImpl.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Edits an association: the picked counterparts of the association's picked element leave it, so they are no
    /// longer associated with the element.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class RemoveElementsFromMMAssocCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            try
            {
                // Unlike the add command, this first pick has no selection filter, so any element
                // can start the edit.
                var assocRef = uiDoc.Selection.PickObject(ObjectType.Element, "Select an element of the association:");
                IList<Reference> counterparts = new List<Reference>();
                var external = new Dictionary<ElementId, HashSet<string>>();
                RevitAssociationsHelper.GetValidCounterpartsForElement(uiDoc.Document, assocRef, ref counterparts, ref external);
                var counterpartIds = new HashSet<ElementId>(counterparts.Select(r => r.ElementId));
                IList<Reference> removed = uiDoc.Selection.PickObjects(ObjectType.Element, new Filters.AnalyticalPhysicalSelectionFilter(true, true, false, counterpartIds, null), "Select the elements to remove from the association:");
                if (null != removed && removed.Any())
                {
                    using (var t = new Transaction(uiDoc.Document, Resources.String_EditAssociation))
                    {
                        t.Start();
                        var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(uiDoc.Document);
                        bool bRemoved = false;
                        using (var uow = new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
                        {
                            var repository = Engine.GetAssociationsRepository(projectId);
                            var localId = Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, assocRef);
                            // The picked element and the removed ones are all turned into the
                            // repository's local-element id strings, so that they compare with the
                            // LocalId and ExternalId values stored in associations.
                            var removedIds = new HashSet<string>(removed.Select(r => Utils.GetIdFor_Reference_ToLocalElement(uiDoc.Document, r)));
                            // Requiring ReferenceId to equal this id keeps only the associations
                            // whose other side is recorded as a local element.
                            var local = ReferencesRepoHelper.GetLocalProjectReferenceId(projectId);
                            // The element's associations with local elements, whichever side it was on.
                            var associations = repository.FindByLocalId(localId).Where(a => a.ReferenceId == local && removedIds.Contains(a.ExternalId))
                                .Concat(repository.FindByExternalId(local, localId).Where(a => removedIds.Contains(a.LocalId))).ToList();
                            foreach (var association in associations)
                            {
                                // The |= keeps bRemoved true once any Remove reports success, and
                                // every matching association is still tried.
                                bRemoved |= repository.Remove(association);
                            }
                            // The unit of work is committed whether or not anything was removed;
                            // only the Revit transaction depends on bRemoved.
                            uow.Commit();
                        }
                        if (bRemoved)
                        {
                            // With nothing removed, the transaction stays uncommitted and rolls
                            // back when it is disposed.
                            t.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message);
            }
            return Result.Succeeded;
        }
    }
}
