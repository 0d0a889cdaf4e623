/*
 * Relays the library's channel messages, presence events and connection statuses to a per-channel
 * handler as NotificationMessage objects. Initialize must run first: it creates the handler map
 * and the client, and registers one listener whose three callbacks all end in HanldeMessage, which
 * drops anything for a channel with no handler. Subscribe and Unsubscribe keep the map and the
 * client's channel list in step. Status callbacks also run a here-now occupancy query on connect,
 * turn network failures into error messages, and write throttled journal entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message;
using Newtonsoft.Json;
using PubnubApi;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub
{
    public class PubNubProxy : IPubNubProxy
    {
        private readonly ControlledApplication _app;
        /// <summary>
        /// At most one handler per channel id; the map is null until Initialize, so no subscribe,
        /// unsubscribe or message relay may happen before it.
        /// </summary>
        private Dictionary<string, Action<NotificationMessage>> _channelSpecificMessageHandlers;
        private Pubnub mPubNub;
        private SubscribeCallbackExt mPubNubListener;
        /// <summary>
        /// Last time each (channel, operation, category) status was journaled; LogPubNubStatus
        /// reads it to suppress repeats within sSameLogInterval.
        /// </summary>
        private ConcurrentDictionary<Tuple<string, PNOperationType, PNStatusCategory>, DateTime> mLastLogTimestamps;

        // no log if the same status occurs within 1 minute
        private static readonly TimeSpan sSameLogInterval = new(0, 1, 0);

        public PubNubProxy(ControlledApplication app)
        {
            _app = app;
        }

        public void Initialize(PubNubConfig config, string userId, string username)
        {
            _channelSpecificMessageHandlers = new Dictionary<string, Action<NotificationMessage>>();

            InitPubNub(config, userId, username);
        }

        public void Cleanup()
        {
            CleanupPubNub();
        }

        public void SubscribeWithPresence(string channelId, Action<NotificationMessage> handleMessageFunc)
        {
            // A second subscription to the same channel is only journaled; the first handler stays
            // and no new subscribe request is sent.
            if (_channelSpecificMessageHandlers.ContainsKey(channelId))
            {
                _app.WriteJournalComment($"NP - duplicated subscriptions for channel {channelId}", true);
                return;
            }
            // The handler is stored before the subscribe request, so events arriving right after
            // subscribing already find it.
            _channelSpecificMessageHandlers.Add(channelId, handleMessageFunc);

            // mPubNub != null indicates that the PubNub is initialized
            mPubNub?.Subscribe<string>()
                .Channels(new string[] { channelId })
                .WithPresence()
                .Execute();
        }

        public void Unsubscribe(string channelId)
        {
            // Remove returns false when the channel has no handler; then only a journal comment is
            // written and no unsubscribe request is sent.
            if (!_channelSpecificMessageHandlers.Remove(channelId))
            {
                _app.WriteJournalComment($"NP - duplicated subscriptions for channel {channelId}", true);
                return;
            }

            // mPubNub != null indicates that the PubNub is initialized
            mPubNub?.Unsubscribe<string>().Channels(new string[] { channelId })
                .Execute();
        }

        public void SetState(string channelId, Dictionary<string, object> state)
        {
            // 1. convert state value to string explicitly, otherwise where the value is NOT string sometimes the state became null unexpectedly
            var state2 = new Dictionary<string, object>(state.Count);
            // Every value must be non-null, since each is sent as its ToString text; for example
            // true becomes "True", which NotificationMessage.GetValueFromState turns back into
            // true through Convert.ChangeType.
            foreach (var kv in state)
            {
                state2.Add(kv.Key, kv.Value.ToString());
            }
            // 2. Must specify NOT NULL result delegate, otherwise where success the state became null unexpectedly
            mPubNub?.SetPresenceState().Channels(new string[] { channelId })
                .State(state2)
                .Execute(new PNSetStateResultExt((result, status) =>
                {
                    // do nothing
                }));
        }

        private void InitPubNub(PubNubConfig config, string userId, string username)
        {
            // The client identity joins userId and username with '|', e.g. "42" and "name" give
            // "42|name"; the connection uses TLS and reconnects with exponential backoff.
            var pubnubConfig = new PNConfiguration(new UserId($"{userId}|{username}"))
            {
                SubscribeKey = config.mNotificationSubscribeKey,
                CipherKey = config.mNotificationCipherKey,
                Secure = true,
                ReconnectionPolicy = PNReconnectionPolicy.EXPONENTIAL,
                PresenceTimeout = config.mTimeout
            };

            // The origin is overridden only when the config gives non-blank text; otherwise the
            // library default stays.
            if (!string.IsNullOrWhiteSpace(config.mOrigin))
                pubnubConfig.Origin = config.mOrigin;

            // Sets the presence timeout and the heartbeat interval together from the config.
            pubnubConfig.SetPresenceTimeoutWithCustomInterval(config.mTimeout, config.mHeartbeatInterval);
            mPubNub = new Pubnub(pubnubConfig);
            // One listener routes messages, presence events and statuses of every channel into
            // this class; the message callback is closed over object to fit the listener's
            // signature.
            mPubNubListener = new SubscribeCallbackExt(OnPubNubMessage<object>, OnPubNubPresence, OnPubNubStatus);
            mPubNub.AddListener(mPubNubListener);

            // The throttle map is recreated on each initialization, so repeat suppression starts
            // afresh.
            mLastLogTimestamps = new ConcurrentDictionary<Tuple<string, PNOperationType, PNStatusCategory>, DateTime>();
        }

        private void CleanupPubNub()
        {
            // Only the listener is removed; the handler map is left unchanged, but client events
            // no longer reach this class.
            mPubNub?.RemoveListener(mPubNubListener);
        }

        private void OnPubNubMessage<T>(Pubnub pubnub, PNMessageResult<T> message)
        {
            try
            {
                // Each payload is a wrapper holding an array of messages plus the channel
                // statuses.
                var notificationMessageWrapper = NotificationMessageWrapper.Deserialize(message.Message.ToString());
                // If any status differs from "available", ignoring case, one ChannelExpired error
                // with an empty payload is relayed and the batch's messages are dropped; e.g.
                // statuses ["available", "expired"] count as expired.
                if (notificationMessageWrapper.ChannelExpired)
                {
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = message.Channel,
                        Message = string.Empty,
                        Error = NotificationErrors.ChannelExpired
                    });
                    return;
                }

                // Each array item is turned back into text with ToString and relayed as its own
                // message on the same channel.
                foreach (var messageObj in notificationMessageWrapper.Message)
                {
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = message.Channel,
                        Message = messageObj.ToString(),
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or a handler exception, is only journaled, and
                // the channel appears as its hash code rather than its name.
                _app.WriteJournalComment($"NP - Fail to relay a message from channel {message.Channel.GetHashCode()} due to {ex.Message}", true);
            }
        }

        /// <summary>
        /// Based on https://www.pubnub.com/docs/presence/presence-events
        /// A notes on when resetting the state fail, the membership is not refreshed and the user might be timeouted without relaying a leave event.
        /// </summary>
        /// <param name="pubnub"></param>
        /// <param name="presence"></param>
        private void OnPubNubPresence(Pubnub pubnub, PNPresenceEventResult presence)
        {
            // Fallback payload carrying only the uuid; NotificationMessage.Parse reads the missing
            // "swc" key as false and so reports that user as Synced.
            var basicStatePassingTemplate = new Dictionary<string, object>
            {
                {"uuid", presence.Uuid}
            };

            switch (presence.Event)
            {
                // Joins relay nothing; a user's sync state arrives through state-change events or
                // the here-now query.
                case "join":
                    break;

                // For older users who didn't set presence state but detected online users having NULL state,
                // convert NULL state to a state without swc value
                case "leave":
                    // When the leaving user has state, the uuid is added into it; otherwise the
                    // template is sent, so Parse always gets a uuid.
                    presence.State?.Add("uuid", presence.Uuid);
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = presence.Channel,
                        Message = JsonConvert.SerializeObject(presence.State ?? basicStatePassingTemplate)
                    });
                    break;
                case "state-change":
                    // The state carries the new "swc" value, which Parse turns into Syncing or
                    // Synced for this uuid.
                    presence.State.Add("uuid", presence.Uuid);
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = presence.Channel,
                        Message = JsonConvert.SerializeObject(presence.State)
                    });
                    break;
                case "timeout":
                    // A timed-out user is reported with no "swc" value, which Parse reads as not
                    // syncing.
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = presence.Channel,
                        Message = JsonConvert.SerializeObject(basicStatePassingTemplate)
                    });
                    break;
            }
        }

        private void OnPubNubStatus(Pubnub pubnub, PNStatus status)
        {
            // error stays None unless a network category or a heartbeat error is seen; forceLog
            // makes LogPubNubStatus write the status even when it is not an error, with no
            // throttling.
            var error = NotificationErrors.None;
            var forceLog = false;
            switch (status.Operation)
            {
                case PNOperationType.PNSubscribeOperation:
                case PNOperationType.PNUnsubscribeOperation:
                    switch (status.Category)
                    {
                        // Once connected, both the initial subscribe and then subsequent
                        // reconnects when switching to online mode will create a PNConnectedCategory status
                        case PNStatusCategory.PNConnectedCategory:
                            // After each connect, ask for the uuids and states of the affected
                            // channels' current occupants to rebuild who is syncing.
                            pubnub.HereNow()
                                .Channels(status.AffectedChannels.ToArray())
                                .IncludeUUIDs(true)
                                .IncludeState(true)
                                .Execute(new PNHereNowResultEx((result, pnStatus) =>
                                {
                                    // Iterate each channels
                                    foreach (var channelData in result.Channels)
                                    {
                                        var occupants = new List<UserState>();

                                        // Iterate members
                                        foreach (var occupantData in channelData.Value.Occupants)
                                        {
                                            // Occupants without state are skipped; the cast
                                            // expects the library to give state as
                                            // Dictionary<string, object>.
                                            if (occupantData.State != null)
                                            {
                                                occupants.Add(new UserState(occupantData.Uuid, (Dictionary<string, object>)occupantData.State));
                                            }
                                        }

                                        // If the uuids are not empty, send a notification
                                        if (occupants.Count > 0)
                                        {
                                            // NotificationHereNowMessage.Parse reports the channel
                                            // as Syncing when any occupant's "swc" value is true.
                                            HanldeMessage(new NotificationHereNowMessage
                                            {
                                                ChannelId = channelData.Key,
                                                Message = JsonConvert.SerializeObject(occupants)
                                            });
                                        }
                                    }
                                }));

                            // Connections are always journaled, as are reconnects and disconnects
                            // below.
                            forceLog = true;
                            break;

                        case PNStatusCategory.PNReconnectedCategory:
                        case PNStatusCategory.PNDisconnectedCategory:
                            forceLog = true;
                            break;

                        // These categories count as a network error, relayed to every affected
                        // channel's handler.
                        case PNStatusCategory.PNTimeoutCategory:
                        case PNStatusCategory.PNNetworkIssuesCategory:
                        case PNStatusCategory.PNUnexpectedDisconnectCategory:
                        case PNStatusCategory.PNTLSConnectionFailedCategory:

                            error = NotificationErrors.NetworkIssue;
                            break;
                    }

                    break;

                // recognize any heartbeat operation error as network error
                case PNOperationType.PNHeartbeatOperation:
                    // Heartbeat errors of any category count as network errors.
                    if (status.Error)
                        error = NotificationErrors.NetworkIssue;
                    break;
            }

            if (error != NotificationErrors.None)
            {
                // Each affected channel gets its own error message with an empty payload.
                foreach (var channel in status.AffectedChannels)
                {
                    HanldeMessage(new NotificationMessage
                    {
                        ChannelId = channel,
                        Message = string.Empty,
                        Error = error
                    });
                }
            }

            LogPubNubStatus(status, forceLog);
        }

        private void LogPubNubStatus(PNStatus status, bool forceLog)
        {
            // log only if forceLog is true or the status is an error
            if (!forceLog && !status.Error)
            {
                return;
            }

            foreach (var channel in status.AffectedChannels)
            {
                // Throttling is per channel, operation and category, so different categories on
                // one channel log independently.
                var key = new Tuple<string, PNOperationType, PNStatusCategory>(channel, status.Operation, status.Category);

                // Log immediately if forceLog is true OR the status is at least sSameLogInterval apart from previous status
                if (forceLog == false)
                {
                    var now = DateTime.Now;
                    // A suppressed entry leaves the stored time unchanged; e.g. logged at 0 s, the
                    // same key at 40 s is dropped (under one minute) and at 65 s is logged again
                    // and stored.
                    if (mLastLogTimestamps.TryGetValue(key, out var lastUpdatedTime) && now - lastUpdatedTime < sSameLogInterval)
                    {
                        // no log for this channel status
                        key = null;
                    }
                    else
                    {
                        mLastLogTimestamps.AddOrUpdate(key, now, (k, v) => now);
                    }
                }

                if (key != null)
                {
                    // The channel is written as its hash code; for errors the error information is
                    // appended.
                    var statusString = $"({key.Item1.GetHashCode()}, {key.Item2}, {key.Item3})";
                    var msg = status.Error ? $"NP - {statusString}: {status.ErrorData?.Information}" : $"NP - {statusString}";
                    _app.WriteJournalComment(msg, true);
                }
            }
        }

        /// <summary>
        /// Messages for channels with no handler are dropped without logging; the handler runs
        /// synchronously inside the callback that produced the message.
        /// </summary>
        private void HanldeMessage(NotificationMessage message)
        {
            var channelId = message.ChannelId;
            if (_channelSpecificMessageHandlers.ContainsKey(channelId))
            {
                _channelSpecificMessageHandlers[channelId](message);
            }
        }
    }
}
