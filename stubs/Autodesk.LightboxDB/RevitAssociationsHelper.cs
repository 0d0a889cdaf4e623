// Stand-in for the coordination-model change library: associations of a document's elements, kept in its associations
// store. An association between two local elements refers to the project's own reference; one with an object of a
// coordination model refers to the store's reference to that cloud model. An element's counterparts include the analytical or physical elements the host associates with it.
using System.Collections.Generic;
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using LightboxCore;
using LightboxCore.Model;
using LightboxCore.Repository;
using LightboxCoreImpl.UnitOfWork;
using Reference = Autodesk.Revit.DB.Reference;

namespace Autodesk.LightboxDB
{
    public static class RevitAssociationsHelper
    {
        /// <summary>
        /// The associations of a local element with other local elements (on either side), and those with outside objects.
        /// </summary>
        public static void FindLocalAndExternalAssociations(string projectId, int localReferenceId, IAssociationsRepository repository, string localElementId,
            out IEnumerable<Association> localAssociations, out IEnumerable<Association> externalAssociations)
        {
            var own = repository.FindByLocalId(localElementId).ToList();
            localAssociations = own.Where(a => a.ReferenceId == localReferenceId).Concat(repository.FindByExternalId(localReferenceId, localElementId)).ToList();
            externalAssociations = own.Where(a => a.ReferenceId != localReferenceId).ToList();
        }

        /// <summary>
        /// Associates each source element with each target element; false when nothing new was associated (an empty side, or
        /// every pair associated already).
        /// </summary>
        public static bool CreateManyToManyAssociation(Document document, IList<Reference> sources, IList<Reference> targets)
        {
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document);
            bool added = false;
            using (var unitOfWork = new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
            {
                var local = ReferencesRepoHelper.AddReferenceForLocalProject(projectId);
                var rules = Engine.RulesManager.GetRulesIds();
                var rulesSets = Engine.GetRulesSetRepository(projectId);
                int rulesSetId = rules.Count == 0 ? -1 : rulesSets.FindRulesSetId(rules);
                if (rules.Count > 0 && rulesSetId < 0)
                {
                    rulesSetId = rulesSets.Add(new RulesSet { Rules = rules }).Id;
                }
                foreach (var source in sources)
                {
                    foreach (var target in targets)
                    {
                        added |= AssociationsRepoHelper.AddAssociation(projectId, new Association(Utils.GetIdFor_Reference_ToLocalElement(document, source), local.Id,
                            Utils.GetIdFor_Reference_ToLocalElement(document, target), rulesSetId, 0));
                    }
                }
                unitOfWork.Commit();
            }
            return added;
        }

        /// <summary>Removes every association of the referenced elements or outside objects; false when none had any.</summary>
        public static bool RemoveAssociationsFromLightboxRepos(Document document, IList<Reference> references)
        {
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document);
            bool removed = false;
            using (var unitOfWork = new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
            {
                var repository = Engine.GetAssociationsRepository(projectId);
                foreach (var association in references.SelectMany(reference => Of(document, projectId, repository, reference)).ToList())
                {
                    removed |= repository.Remove(association);
                }
                unitOfWork.Commit();
            }
            return removed;
        }

        /// <summary>
        /// The counterparts of the referenced element: local elements, and outside objects by the link instance that shows them.
        /// </summary>
        public static void GetValidCounterpartsForElement(Document document, Reference reference, ref IList<Reference> local, ref Dictionary<ElementId, HashSet<string>> external)
        {
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document);
            var localReferenceId = ReferencesRepoHelper.GetLocalProjectReferenceId(projectId);
            var references = Engine.GetReferencesRepository(projectId);
            var elementId = Utils.GetIdFor_Reference_ToLocalElement(document, reference);
            foreach (var associated in AnalyticalToPhysicalAssociationManager.GetAnalyticalToPhysicalAssociationManager(document).GetAssociatedElementIds(reference.ElementId))
            {
                local.Add(new Reference(document.GetElement(associated)));
            }
            foreach (var association in Of(document, projectId, Engine.GetAssociationsRepository(projectId), reference))
            {
                var counterpart = association.ReferenceId == localReferenceId
                    ? (association.LocalId == elementId ? association.ExternalId : association.LocalId) : null;
                if (counterpart != null)
                {
                    var element = long.TryParse(counterpart, out var id) ? document.GetElement(new ElementId(id)) : null;
                    if (element != null)
                    {
                        local.Add(new Reference(element));
                    }
                    continue;
                }
                var model = references.FindById(association.ReferenceId);
                ElementId instanceId = null;
                if (model != null && ExternalDataTypeUtils.GetExternalDataTypeInstance(document, model.ProjectId, model.LineageId, ref instanceId) != null)
                {
                    if (!external.TryGetValue(instanceId, out var objects))
                    {
                        external[instanceId] = objects = new HashSet<string>();
                    }
                    objects.Add(association.ExternalId);
                }
            }
        }

        private static IEnumerable<Association> Of(Document document, string projectId, IAssociationsRepository repository, Reference reference)
        {
            int referenceId = -1;
            string externalId = null;
            int version = 0;
            Utils.GetDataFor_Reference_ToExternalElement(document, reference, ref referenceId, ref externalId, ref version);
            if (externalId != null)
            {
                return repository.FindByExternalId(referenceId, externalId);
            }
            var localId = Utils.GetIdFor_Reference_ToLocalElement(document, reference);
            return repository.FindByLocalId(localId).Concat(repository.FindByExternalId(ReferencesRepoHelper.GetLocalProjectReferenceId(projectId), localId));
        }
    }
}
