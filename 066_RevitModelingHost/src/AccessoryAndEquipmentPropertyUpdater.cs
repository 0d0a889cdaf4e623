/*
 * Removes deleted pipe accessories and mechanical equipment from the P&ID instance mapping
 * storages while the host runs its updaters. Registration adds the updater and a trigger that
 * fires only on deletions in those two categories. Execute passes the update data to
 * ForgetDeleted, which the pipe updater also calls for deleted pipes.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// Keeps the instance mapping in step when pipe accessories or mechanical equipment are deleted, as the pipe updater
    /// does for pipes.
    /// </summary>
    public class AccessoryAndEquipmentPropertyUpdater : IUpdater
    {
        private readonly UpdaterId m_updaterId;

        public AccessoryAndEquipmentPropertyUpdater(AddInId addInId)
        {
            // Unregistering rebuilds this id from the add-in id and the same fixed GUID, so the
            // GUID must not change between the two calls.
            m_updaterId = new UpdaterId(addInId, new Guid("0C9B3A52-5E0B-4E1D-8E57-066000000012"));
        }

        public static void RegisterAccessoryAndEquipmentPropertyUpdater(UIControlledApplication application)
        {
            AccessoryAndEquipmentPropertyUpdater updater = new AccessoryAndEquipmentPropertyUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_PipeAccessory, BuiltInCategory.OST_MechanicalEquipment }),
                Element.GetChangeTypeElementDeletion());
        }

        public static void UnRegisterAccessoryAndEquipmentPropertyUpdater(UIControlledApplication application)
        {
            // A throwaway instance is made only to rebuild the registered id.
            UpdaterRegistry.UnregisterUpdater(new AccessoryAndEquipmentPropertyUpdater(application.ActiveAddInId).GetUpdaterId());
        }

        /// <summary>The deleted elements leave the mapping storages; when any was mapped, its parts are read again and a warning is posted.</summary>
        internal static void ForgetDeleted(UpdaterData data)
        {
            Document doc = data.GetDocument();
            // The returned set names the parts that had any of the deleted elements mapped; an
            // empty set means none were mapped, so no warning is posted.
            HashSet<string> parts = PnIDDataStorageUtils.RemoveDeletedElements(doc, data.GetDeletedElementIds());
            if (parts.Count == 0)
                return;
            // The parts' status is cleared so that it is read again.
            PnIdMappingHelper.ClearPartsStatus(doc, parts);
            // The warning is posted on the document within the same change.
            doc.PostFailure(new FailureMessage(GlobalInfo.SchemaLostWarningId));
        }

        public void Execute(UpdaterData data) => ForgetDeleted(data);

        public string GetAdditionalInformation() => "Keeps the P&ID mapping of pipe accessories and mechanical equipment";
        public ChangePriority GetChangePriority() => ChangePriority.MEPFixtures;
        public UpdaterId GetUpdaterId() => m_updaterId;
        public string GetUpdaterName() => "P&ID Accessory and Equipment Property Updater";
    }
}
