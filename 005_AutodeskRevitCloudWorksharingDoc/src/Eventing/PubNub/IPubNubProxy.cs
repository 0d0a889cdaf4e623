/*
 * Contract for a presence-aware notification client: Initialize sets it up for a user,
 * SubscribeWithPresence binds one handler per channel, SetState publishes presence state, and
 * Cleanup detaches it.
 */
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub
{
    public interface IPubNubProxy
    {
        void Initialize(PubNubConfig config, string userId, string username);
        void Cleanup();
        void SubscribeWithPresence(string channelId, Action<NotificationMessage> handleMessageFunc);
        void Unsubscribe(string channelId);
        void SetState(string channelId, Dictionary<string, object> state);
    }
}
