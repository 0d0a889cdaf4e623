using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>
    /// Keeps the instance mapping in step when pipes are deleted: a deleted pipe is taken out of the mapping storages in
    /// the same transaction (so the pane reads its part's status again) and a warning says its mapping data is lost.
    /// </summary>
    public class PipePropertyUpdater : IUpdater
    {
        private readonly UpdaterId m_updaterId;

        public PipePropertyUpdater(AddInId addInId)
        {
            m_updaterId = new UpdaterId(addInId, new Guid("0C9B3A52-5E0B-4E1D-8E57-066000000011"));
        }

        public static void RegisterPipePropertyUpdater(UIControlledApplication application)
        {
            PipePropertyUpdater updater = new PipePropertyUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves), Element.GetChangeTypeElementDeletion());
        }

        public static void UnRegisterPipePropertyUpdater(UIControlledApplication application)
        {
            UpdaterRegistry.UnregisterUpdater(new PipePropertyUpdater(application.ActiveAddInId).GetUpdaterId());
        }

        public void Execute(UpdaterData data) => AccessoryAndEquipmentPropertyUpdater.ForgetDeleted(data);

        public string GetAdditionalInformation() => "Keeps the P&ID mapping of pipes";
        public ChangePriority GetChangePriority() => ChangePriority.MEPFixtures;
        public UpdaterId GetUpdaterId() => m_updaterId;
        public string GetUpdaterName() => "P&ID Pipe Property Updater";
    }
}
