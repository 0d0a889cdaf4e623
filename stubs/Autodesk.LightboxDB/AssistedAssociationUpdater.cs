// Stand-in for the coordination-model change library: keeps a document's associations store in step with its elements.
// Its updater runs when elements are deleted and removes the associations of those local elements from the store, in
// the same transaction.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LightboxCore;
using LightboxCoreImpl.UnitOfWork;

namespace Autodesk.LightboxDB
{
    public class AssistedAssociationUpdater : IUpdater
    {
        private static readonly Guid s_guid = new Guid("3c0e2f1a-6b8d-4e57-9a41-5d2b7c8e9f10");
        private readonly UpdaterId m_id;

        private AssistedAssociationUpdater(AddInId addInId)
        {
            m_id = new UpdaterId(addInId, s_guid);
        }

        /// <summary>Registers the updater with its deletion trigger and adds its id to the list.</summary>
        public static void InitializeAssistedAssociation(UIControlledApplication application, ref List<UpdaterId> updaterIds)
        {
            var updater = new AssistedAssociationUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);
            UpdaterRegistry.AddTrigger(updater.m_id, new ElementClassFilter(typeof(Element)), Element.GetChangeTypeElementDeletion());
            (updaterIds ??= new List<UpdaterId>()).Add(updater.m_id);
        }

        public void Execute(UpdaterData data)
        {
            var document = data.GetDocument();
            if (!RevitRepoStorageHelper.HasLightboxProjectId(document))
            {
                return;
            }
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(document);
            using (var unitOfWork = new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
            {
                var associations = Engine.GetAssociationsRepository(projectId);
                var localReferenceId = ReferencesRepoHelper.GetLocalProjectReferenceId(projectId);
                var removed = data.GetDeletedElementIds().Select(id => id.ToString())
                    .SelectMany(id => associations.FindByLocalId(id).Concat(associations.FindByExternalId(localReferenceId, id))).ToList()
                    .Count(association => associations.Remove(association));
                if (removed > 0)
                {
                    unitOfWork.Commit();
                }
            }
        }

        public string GetAdditionalInformation() => "Removes the associations of deleted elements.";
        public ChangePriority GetChangePriority() => ChangePriority.Annotations;
        public UpdaterId GetUpdaterId() => m_id;
        public string GetUpdaterName() => "Coordination model associations";
    }
}
