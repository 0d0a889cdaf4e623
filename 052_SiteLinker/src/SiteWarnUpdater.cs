using System;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// This updater is mainly for warning invalid surface when link topo is created.
    /// </summary>
    class SiteWarnUpdater : IUpdater
    {
        private UpdaterId m_updaterId;
        public SiteWarnUpdater(AddInId id)
        {
            // The GUID must stay fixed; the updater id combines it with the add-in id.
            m_updaterId = new UpdaterId(id, new Guid("9E4E2572-DCA3-4F2E-9EA6-77C59D4EAE55"));
        }

        /// <summary>
        /// Runs at the end of the transaction so queued warnings survive surfaces being deleted
        /// during an API reload; the queue is cleared afterwards.
        /// </summary>
        public void Execute(UpdaterData data)
        {
            try
            {
                // We have to do this at the end of the transaction. Otherwise, the "invalid surface warning flag"
                // will always be deleted while Revit deletes the topo surfaces during reloading from API.
                ErrorHandlingUtils.GetInstance().ShowReadLandXMLWarings();
                ErrorHandlingUtils.UnInit();
            }
            catch (Exception)
            {
                // Don't pop up any ui here. 
            }
        }

        public string GetAdditionalInformation()
        {
            return "Show error dialog when there's invalid surfaces in the link.";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }

        public string GetUpdaterName()
        {
            return "Show Invalid Surfaces";
        }
    }
}
