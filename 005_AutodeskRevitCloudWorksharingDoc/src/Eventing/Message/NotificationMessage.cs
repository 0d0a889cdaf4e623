using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message
{
    public enum NotificationErrors
    {
        None,
        NetworkIssue,
        ChannelExpired
    }

    /// <summary>
    /// A wrapper class holding multiple notification message from the same channel
    /// </summary>
    public class NotificationMessageWrapper
    {
        /// <summary>
        /// in the form of an array of message object
        /// </summary>
        public object[] Message { get; set; } = new object[0];

        /// <summary>
        /// in the form of an array of channel status; all values as a string
        /// </summary>
        public string[] ChannelStatus { get; set; } = new string[0];

        /// <summary>
        /// An empty status list means the channel is not expired.
        /// </summary>
        public bool ChannelExpired => ChannelStatus.Any(status => !string.Equals(status, "available", StringComparison.InvariantCultureIgnoreCase));

        /// <summary>
        /// Deserailize a json text block into one notification message
        /// </summary>
        /// <param name="json">the json text block</param>
        /// <returns>notification message object</returns>
        public static NotificationMessageWrapper Deserialize(string json)
        {
            // Returns null for the JSON text "null", and the caller then throws when it reads
            // ChannelExpired.
            return JsonConvert.DeserializeObject<NotificationMessageWrapper>(json);
        }
    }

    public static class NotificationState
    {
        /// <summary>
        /// Builds the presence state shared with teammates: "swc" true while the user is
        /// synchronizing.
        /// </summary>
        public static Dictionary<string, object> GetSwcState(bool isSyncInProgress)
        {
            return new Dictionary<string, object>
            {
                {NotificationMessage.SwcPubNubStateKey, isSyncInProgress}
            };
        }
    }

    /// <summary>
    /// A class defines a notification message
    /// </summary>
    public class NotificationMessage
    {
        public const string SwcPubNubStateKey = "swc"; // pubnub state key
        public const string UuidStateKey = "uuid"; // pubnub state key


        /// <summary>
        /// Gets or sets the channel the notification was received on
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// Gets or sets the message payload received on the channel, as a JSON text
        /// </summary>
        public string Message { get; set; }

        public NotificationErrors Error { get; set; }

        /// <summary>
        /// Parse the message
        /// </summary>
        /// <returns>notification message object</returns>
        public virtual WorksharingActivityMessage Parse()
        {
            // Expects a JSON object; presence payloads always include "uuid", and "swc" is missing
            // for users who never set state.
            var messageDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(Message);
            // A missing "swc" key reads as false, so such users show as synced.
            bool isSync = GetValueFromState<bool>(messageDict, SwcPubNubStateKey);
            string uuid = GetValueFromState<string>(messageDict, UuidStateKey);

            return new WorksharingActivityMessage
            {
                Activity = new ModelSyncActivity
                {
                    State = isSync ? ModelSyncState.Syncing : ModelSyncState.Synced,
                    Type = "model.sync",
                    Version = new Version(1, 0, 1, 1)
                },
                AllActivities = new Dictionary<string, bool> { { uuid, isSync } },
                Version = new Version(1, 0, 1, 1),
                UserId = uuid,
            };
        }

        protected static T GetValueFromState<T>(Dictionary<string, object> state, string key) where T : IConvertible
        {
            // A missing key gives default(T): false for bool, null for string.
            if (!state.ContainsKey(key)) return default;

            // Presence state values are sent as strings by SetState, so "True" or "False" are
            // converted here.
            return (T)Convert.ChangeType(state[key], typeof(T));
        }
    }
    /// <summary>
    /// A UserState object accociates uuid with well-defined state object
    /// </summary>
    public class UserState
    {
        public string Uuid { get; }
        public Dictionary<string, object> State { get; }

        public UserState(string uuid, Dictionary<string, object> state)
        {
            Uuid = uuid;
            State = state;
        }
    }

    /// <summary>
    /// Notication message result triggered by here now feature. 
    /// </summary>
    
    public class NotificationHereNowMessage : NotificationMessage
    {
        /// <summary>
        /// Gets whether the message contains occupancy query result
        /// </summary>
        
        public bool IsHereNow => true;

        /// <summary>
        /// Parse the message
        /// </summary>
        /// <returns>notification message object</returns>
        public override WorksharingActivityMessage Parse()
        {
            var userStates = JsonConvert.DeserializeObject<List<UserState>>(Message);
            var uuidSyncState = false;
            var myself = string.Empty;
            
            var allActivities = new Dictionary<string, bool>();

            foreach (var userState in userStates)
            {
                // Occupants without a "swc" value count as not synchronizing.
                bool isSync = GetValueFromState<bool>(userState.State, SwcPubNubStateKey);
                if (isSync)
                {
                    // If several occupants are syncing, the last one in the list becomes UserId.
                    uuidSyncState = true;
                    myself = userState.Uuid;
                }

                // If a uuid appears twice, the first entry is kept.
                if (!allActivities.ContainsKey(userState.Uuid))
                {
                    allActivities.Add(userState.Uuid, isSync);
                }
            }

            return new WorksharingActivityMessage
            {
                Activity = new ModelSyncActivity
                {
                    State = uuidSyncState ? ModelSyncState.Syncing : ModelSyncState.Synced,
                    Type = "model.sync",
                    Version = new Version(1, 0, 1, 1)
                },
                AllActivities = allActivities,
                Version = new Version(1, 0, 1, 1),
                UserId = myself,
            };
        }
    }
}
