/*
 * Holds per-model subscription state: the model and project ids, the id of the attached observer,
 * the last reported sync state with its UTC time, and an optional pending channel task. A model
 * starts with no observer, shown by an empty ObserverId, and with a sync state of InSync unless a
 * state is given.
 */
using System;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using System.Threading.Tasks;
using Autodesk.Revit.CloudWorksharing.Shared;
namespace Autodesk.Revit.CloudWorksharing.UI.Activities
{
    
    internal class SubscribedModelInfo
    {
        public Guid ModelGuid { get; private set; }
        public Guid ProjectId { get; }
        public Guid ObserverId { get; private set; }
        public ModelSyncState LastSyncActivityState { get; private set; }
        public DateTime LastSyncActivityTime { get; private set; }

        public Task<bool> GetChannelTask { get; set; } = null;
        public SubscribedModelInfo(Guid modelGuid, Guid projectId,
            ModelSyncState state = ModelSyncState.InSync)
        {
            ModelGuid = modelGuid;
            ProjectId = projectId;
            ObserverId = Guid.Empty;
            LastSyncActivityState = state;
            LastSyncActivityTime = DateTime.UtcNow;
        }

        /// <summary>
        /// This is true once UpdateObserver has stored a non-empty id.
        /// </summary>
        public bool HasObserver { get => ObserverId != Guid.Empty; }

        public void UpdateObserver(Guid observerId)
        {
            ObserverId = observerId;
        }

        /// <summary>
        /// The timestamp is refreshed on every call, even when the state does not change.
        /// </summary>
        public void UpdateSyncState(ModelSyncState state)
        {
            LastSyncActivityState = state;
            LastSyncActivityTime = DateTime.UtcNow;
        }
    }
}
