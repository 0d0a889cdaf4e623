/*
 * Tracks which other users are synchronizing a cloud model and turns that into the sync state
 * shown by a WorksharingActivityIndicator. For each ModelSyncActivity event, OnEventAsync first
 * brings the syncing-user table up to date from every activity in the message. It then combines
 * the sender's state with that table and passes the result, together with the syncing user names,
 * to the indicator. Eventing errors are either ignored, reported as an expired channel, or written
 * to the journal.
 */
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using System;
using Autodesk.Revit.DB.Collaborate;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.CloudWorksharing.UI.Activities
{
    /// <summary>
    /// One instance serves a single model URN. Its ObserverId is fresh for each instance, so
    /// callers can tell observers apart.
    /// </summary>
    public class CloudSyncWithCentralEventObserver : ISyncWithCentralEventObserver
    {
        private readonly ICloudWorksharingJournalLogger _logger;
        private readonly WorksharingActivityIndicator mIndicator;
        private readonly string mModelUrn;
        /// <summary>
        /// Holds only users other than the logged-in one. Entries are always stored with the value
        /// true and are removed when that user stops, so a present key means "syncing".
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> mSyncingUsers = new ConcurrentDictionary<string, bool> ();

        public Guid ObserverId { get; private set; }

        public CloudSyncWithCentralEventObserver(
            ICloudWorksharingJournalLogger logger,
            WorksharingActivityIndicator indicator,
            string modelUrn)
        {
            _logger = logger;
            mIndicator = indicator;
            mModelUrn = modelUrn;
            ObserverId = Guid.NewGuid();
        }

        public void OnErrorAsync(EventingError err)
        {
            // Network errors return silently. An expired channel is passed to the indicator and
            // then falls through to the journal line. Any other error type is only written to the
            // journal.
            switch (err)
            {
                case EventingNetworkError _:
                    return;
                case EventingChannelExpiredError:
                    mIndicator.ReportChannelExpired(mModelUrn);
                    break;
            }
            _logger.JournalCollaborationStatus("WAMH", $"Unsupported error {err.GetType()}");
        }

        public void OnEventAsync(SyncWithCentralEvent evt)
        {
            if (evt.Message.Activity is ModelSyncActivity modelSyncActivity)
            {
                // The table is refreshed from all activities before the state is computed, because
                // the state computation reads that table.
                foreach(var activity in evt.Message.AllActivities)
                {
                    ManageSyncingUsers(activity.Value, activity.Key);
                }
                this.handleModelSync(modelSyncActivity, evt.Message.UserId);
            }
            else
            {
                _logger.JournalCollaborationStatus("WAMH",
                    $"Unsupported activity {evt.Message.Activity.Type} in on model {mModelUrn}");
            }
        }

        /// <summary>
        /// A failure while updating the indicator is written to the journal rather than rethrown to
        /// the event source.
        /// </summary>
        private void handleModelSync(ModelSyncActivity activity, string userId)
        {
            try
            {
                ModelSyncState globalState = this.GetGlobalSyncState(userId, activity.State);
                mIndicator.UpdateModelSyncState(mModelUrn, globalState, GetSyncingUsernames());
                
            }
            catch (Exception e)
            {
                _logger.JournalCollaborationException("WAMH", "Update UI", e);
            }
        }
        private void ManageSyncingUsers(bool isSwcRunning, string uuid){

            // This is a substring test, so the key only has to contain the login user id. Such
            // keys are never tracked, so your own sync never shows as someone else's.
            bool isLoggedInUser = uuid.Contains(ManageSSO.getLoginUserId());
            if(isLoggedInUser){
                return;
            }
            if(isSwcRunning){
                mSyncingUsers.AddOrUpdate(uuid, true, (key, oldValue) => {

                return true;
            });
            }
            else{
                // When a user stops and was never tracked, nothing needs to be removed.
                if(!mSyncingUsers.ContainsKey(uuid)){
                    return;
                }
                bool value = false;
                mSyncingUsers.TryRemove(uuid, out value);
            }
        }

        /// <summary>
        /// Any non-InSync state from the message wins. For example, if the message says InSync but
        /// another key is still present in the table, the result is SomeOneSyncing.
        /// </summary>
        private ModelSyncState GetGlobalSyncState(string userId, ModelSyncState currentMessageState)
        {
            if(currentMessageState != ModelSyncState.InSync)
            {
                return currentMessageState;
            }
           
            bool isSomeOneElseSyncing = mSyncingUsers.Any(kv => kv.Value && kv.Key != userId);
            if (!isSomeOneElseSyncing)
            {
                return ModelSyncState.InSync;
            }

            return ModelSyncState.SomeOneSyncing;
        }

    private List<string> GetSyncingUsernames()
    {
        var syncingUsernames = new List<string>(mSyncingUsers.Count);

        // A key split on '|' yields a name only when it has exactly two parts, and the name is the
        // second part. For example, "x|Ann" gives "Ann", while keys without a '|' are skipped.
        foreach (var keyValuePair in mSyncingUsers.Where(kv => kv.Value))
        {
            var keys = keyValuePair.Key.Split('|');
            if (keys.Length == 2)
            {
                syncingUsernames.Add(keys[1]);
            }
        }

        return syncingUsernames;
    }
    }
}
