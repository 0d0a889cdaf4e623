using System;
using Autodesk.Revit.ApplicationExtensions;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.CloudWorksharing.UI.SyncQueue
{
    /// <summary>
    /// Takes a model's new sync queue from the eventing thread: the open sync queue window shows it on
    /// its own thread, and the session's message hub tells the other add-ins it changed.
    /// </summary>
    public class SyncQueueUpdatedMainThreadHandler : ISyncQueueUpdatedHandler
    {
        public static readonly Guid SyncQueueUpdatedMessageTypeId = new Guid("3A6C2E0B-51D4-4F0E-9C57-7B0D9A0E6C21");

        private readonly SyncQueueWindowWrapper _window;
        private readonly IUserInfoProvider _userInfoProvider;
        private readonly UIApplication _uiApplication;
        private readonly IInternalMessageCenter _messageCenter;

        public SyncQueueUpdatedMainThreadHandler(SyncQueueWindowWrapper window, IUserInfoProvider userInfoProvider, UIApplication uiApplication,
            IInternalMessageCenter messageCenter)
        {
            _window = window;
            _userInfoProvider = userInfoProvider;
            _uiApplication = uiApplication;
            _messageCenter = messageCenter;
        }

        public void HandleSyncQueueUpdated(Autodesk.C4R.Model.Client.DataContracts.SyncQueue.SyncQueue queue)
        {
            if (queue == null)
                return;
            _uiApplication.Application.WriteJournalComment($"Sync queue of {_userInfoProvider.GetUserName()}'s model updated at {queue.LastUpdated:O}.", false);
            var window = _window.GetWindow(false);
            window?.Dispatcher.BeginInvoke(new Action(() => window.UpdateSyncQueue(queue)));
            _messageCenter?.PostMessage(new InternalMessage { TypeId = SyncQueueUpdatedMessageTypeId });
        }
    }
}
