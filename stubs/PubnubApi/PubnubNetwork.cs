// Stand-in for the PubNub real-time messaging client (not served by the package registry here): the service itself, one per origin and subscribe key, kept in
// this process: its channels, who is subscribed to each, and the state each shows there.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PubnubApi
{
    /// <summary>
    /// Each instance stands for the service of one origin and subscribe key, shared through the
    /// static table by every client in this process that names the same pair; unlike the hosted
    /// service, messages, presence and state never leave the process.
    /// </summary>
    public class PubnubNetwork
    {
        private static readonly ConcurrentDictionary<string, PubnubNetwork> s_networks = new ConcurrentDictionary<string, PubnubNetwork>();

        private class Member
        {
            public bool WithPresence;
            public Dictionary<string, object> State;
        }

        private readonly Dictionary<string, Dictionary<Pubnub, Member>> m_channels = new Dictionary<string, Dictionary<Pubnub, Member>>();

        internal static PubnubNetwork Of(string origin, string subscribeKey) => s_networks.GetOrAdd($"{origin}|{subscribeKey}", _ => new PubnubNetwork());

        /// <summary>Stand-in plumbing: the service's publisher (a server that posts to its channels) publishes a message.</summary>
        public static void Publish(string origin, string subscribeKey, string channel, object message) => Of(origin, subscribeKey).Publish(channel, message);

        private void Publish(string channel, object message)
        {
            foreach (var client in Members(channel).Select(m => m.Key))
            {
                client.Deliver(listener => listener.Message(client, new PNMessageResult<object> { Channel = channel, Message = message }));
            }
        }

        internal void Subscribe(Pubnub client, string[] channels, bool withPresence)
        {
            lock (m_channels)
            {
                foreach (var channel in channels)
                {
                    if (!m_channels.TryGetValue(channel, out var members))
                    {
                        m_channels[channel] = members = new Dictionary<Pubnub, Member>();
                    }
                    // Members are keyed by client object, and an entry lasts until Unsubscribe:
                    // there is no presence timeout here, whereas the hosted service sends a
                    // timeout event for a client that stops reaching it.
                    members[client] = new Member { WithPresence = withPresence };
                }
            }
            client.Deliver(listener => listener.Status(client, new PNStatus
            {
                Operation = PNOperationType.PNSubscribeOperation, Category = PNStatusCategory.PNConnectedCategory, AffectedChannels = channels.ToList(),
            }));
            foreach (var channel in channels)
            {
                Announce(channel, "join", client.Uuid, null);
            }
        }

        internal void Unsubscribe(Pubnub client, string[] channels)
        {
            lock (m_channels)
            {
                foreach (var channel in channels)
                {
                    if (m_channels.TryGetValue(channel, out var members))
                    {
                        members.Remove(client);
                    }
                }
            }
            foreach (var channel in channels)
            {
                Announce(channel, "leave", client.Uuid, null);
            }
        }

        internal void SetState(Pubnub client, string[] channels, Dictionary<string, object> state, Action<PNSetStateResult, PNStatus> callback)
        {
            var set = new List<string>();
            lock (m_channels)
            {
                foreach (var channel in channels)
                {
                    if (m_channels.TryGetValue(channel, out var members) && members.TryGetValue(client, out var member))
                    {
                        member.State = new Dictionary<string, object>(state);
                        set.Add(channel);
                    }
                }
            }
            // Only a subscriber shows a state on a channel.
            var failed = channels.Except(set).ToList();
            client.Deliver(() => callback(failed.Count == 0 ? new PNSetStateResult() : null, new PNStatus
            {
                Operation = PNOperationType.PNSetStateOperation, Category = failed.Count == 0 ? PNStatusCategory.PNAcknowledgmentCategory : PNStatusCategory.PNUnknownCategory,
                Error = failed.Count > 0, ErrorData = failed.Count > 0 ? new PNErrorData("not subscribed to " + string.Join(",", failed)) : null, AffectedChannels = channels.ToList(),
            }));
            foreach (var channel in set)
            {
                Announce(channel, "state-change", client.Uuid, state);
            }
        }

        internal void HereNow(Pubnub client, string[] channels, bool includeUuids, bool includeState, Action<PNHereNowResult, PNStatus> callback)
        {
            var result = new PNHereNowResult();
            foreach (var channel in channels)
            {
                result.Channels[channel] = new PNHereNowChannelData
                {
                    Occupants = includeUuids
                        ? Members(channel).Select(m => new PNHereNowOccupantData { Uuid = m.Key.Uuid, State = includeState && m.Value.State != null ? new Dictionary<string, object>(m.Value.State) : null }).ToList()
                        : new List<PNHereNowOccupantData>(),
                };
            }
            client.Deliver(() => callback(result, new PNStatus { Operation = PNOperationType.PNHereNowOperation, Category = PNStatusCategory.PNAcknowledgmentCategory, AffectedChannels = channels.ToList() }));
        }

        /// <summary>Tells the channel's presence subscribers that someone joined, left or changed state.</summary>
        private void Announce(string channel, string presenceEvent, string uuid, Dictionary<string, object> state)
        {
            foreach (var member in Members(channel).Where(m => m.Value.WithPresence))
            {
                var client = member.Key;
                client.Deliver(listener => listener.Presence(client, new PNPresenceEventResult
                {
                    Event = presenceEvent, Uuid = uuid, Channel = channel, State = state == null ? null : new Dictionary<string, object>(state),
                }));
            }
        }

        private List<KeyValuePair<Pubnub, Member>> Members(string channel)
        {
            lock (m_channels)
            {
                return m_channels.TryGetValue(channel, out var members) ? members.ToList() : new List<KeyValuePair<Pubnub, Member>>();
            }
        }
    }
}
