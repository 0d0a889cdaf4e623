/*
 * Exercises the cloud worksharing document extensions through the test host and a local
 * publish/subscribe network. The first test drives the registered IPubNubProxy end to end: a
 * second client joins a model's channel, and presence states, here-now lists and channel-expired
 * notices must then arrive in turn through the proxy's handler. The second test checks message
 * parsing and deserialization without any network. The last two hand one announcement to an
 * eventing provider whose first observer unregisters from another thread while it is being told,
 * and they require every observer to be told exactly once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts.SyncQueue;
using Autodesk.Gateway.Client.Notification;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.Message;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Autodesk.Revit.DocumentExtensions.Eventing.Events;
using PubnubApi;
using Xunit;

namespace Tests
{
    public class CloudWorksharingDocumentExtensionsTests
    {
        /// <summary>
        /// Waits up to five seconds for the next relayed message and otherwise throws
        /// TimeoutException, so a message that never comes fails the test instead of hanging it.
        /// </summary>
        private static NotificationMessage Next(BlockingCollection<NotificationMessage> messages) =>
            messages.TryTake(out var message, 5000) ? message : throw new TimeoutException("no message relayed");

        [Fact]
        public void TheProxyRelaysWhoIsSynchronizingOnAModelsChannel()
        {
            var output = new StringWriter();
            // The session loads the two extension assemblies named here and writes its log to
            // output, which is checked after the session is disposed.
            using (var session = TestHost.Start(output, "Autodesk.Revit.DocumentExtensions", "Autodesk.Revit.CloudWorksharing.DocumentExtensions"))
            {
                // The proxy, the teammate client and the final publish all use this origin, so
                // they meet on the same network under a name built from a new GUID.
                var origin = "pubnub." + Guid.NewGuid().ToString("N");
                const string channel = "model-channel";
                var proxy = session.Application.GetExtendedApiService<IPubNubProxy>();
                // The proxy is given user "u1" with the name "Ann", and the presence checks below
                // expect it to appear on the channel as "u1|Ann".
                proxy.Initialize(new PubNubConfig { mOrigin = origin, mNotificationSubscribeKey = "sub-key", mNotificationCipherKey = "cipher" }, "u1", "Ann");

                // A teammate is on the channel already, synchronizing.
                var teammate = new Pubnub(new PNConfiguration(new UserId("u2|Bob")) { Origin = origin, SubscribeKey = "sub-key" });
                // Collects only presence events; the message and status callbacks registered next
                // ignore theirs.
                var seen = new BlockingCollection<PNPresenceEventResult>();
                teammate.AddListener(new SubscribeCallbackExt((p, m) => { }, (p, e) => seen.Add(e), (p, s) => { }));
                // The teammate subscribes and sets "swc" to "True" before the proxy subscribes, so
                // the here-now message the proxy relays on connecting already reports Bob as
                // syncing.
                teammate.Subscribe<string>().Channels(new[] { channel }).WithPresence().Execute();
                teammate.SetPresenceState().Channels(new[] { channel }).State(new Dictionary<string, object> { { "swc", "True" } }).Execute(new PNSetStateResultExt((r, s) => { }));

                var messages = new BlockingCollection<NotificationMessage>();
                // Every message the proxy relays is queued here, to be taken in order by Next.
                proxy.SubscribeWithPresence(channel, messages.Add);
                // On connecting, who is here now.
                var hereNow = Assert.IsType<NotificationHereNowMessage>(Next(messages));
                // Parse turns the here-now list into a user id and a ModelSyncActivity, and an
                // "swc" of "True" maps to Syncing.
                var parsed = hereNow.Parse();
                Assert.Equal(ModelSyncState.Syncing, ((ModelSyncActivity)parsed.Activity).State);
                Assert.Equal("u2|Bob", parsed.UserId);

                // This user's sync state reaches the teammate as presence state.
                proxy.SetState(channel, NotificationState.GetSwcState(true));
                PNPresenceEventResult change;
                // Presence events other than this user's state change, such as joins, are skipped
                // until the "state-change" from "u1|Ann" arrives; each wait is bounded by five
                // seconds.
                do { Assert.True(seen.TryTake(out change, 5000)); } while (change.Event != "state-change" || change.Uuid != "u1|Ann");
                Assert.Equal("True", change.State["swc"]);

                teammate.SetPresenceState().Channels(new[] { channel }).State(new Dictionary<string, object> { { "swc", "False" } }).Execute(new PNSetStateResultExt((r, s) => { }));
                NotificationMessage message;
                // Relayed messages that do not mention "u2|Bob" are skipped, which leaves the one
                // caused by the teammate's new "False" state.
                do { message = Next(messages); } while (!message.Message.Contains("u2|Bob"));
                parsed = message.Parse();
                Assert.Equal(ModelSyncState.Synced, ((ModelSyncActivity)parsed.Activity).State);
                // AllActivities maps each user id to whether that user is syncing, so Bob's entry
                // is now false.
                Assert.False(parsed.AllActivities["u2|Bob"]);

                // The notification service tells the channel has expired.
                PubnubNetwork.Publish(origin, "sub-key", channel, "{\"Message\":[],\"ChannelStatus\":[\"expired\"]}");
                // Messages without an error are skipped until the expired status surfaces as the
                // error of a message.
                do { message = Next(messages); } while (message.Error == NotificationErrors.None);
                Assert.Equal(NotificationErrors.ChannelExpired, message.Error);

                // Unsubscribe is called twice on the same channel, and neither call may throw. The
                // log checked after the session is expected to hold a line about duplicated
                // subscriptions for this channel.
                proxy.Unsubscribe(channel);
                proxy.Unsubscribe(channel);
            }
            // The log is read only after the using block, once the session has been disposed.
            Assert.Contains("extended API: registers IPubNubProxy as PubNubProxy", output.ToString());
            Assert.Contains("NP - duplicated subscriptions for channel model-channel", output.ToString());
        }

        [Fact]
        public void MessagesParseIntoModelSyncActivities()
        {
            // A bare state message that carries only a "uuid".
            var state = new NotificationMessage { Message = "{\"uuid\":\"u3\"}" }.Parse();
            // No "swc" in the state counts as synced.
            Assert.Equal(ModelSyncState.Synced, ((ModelSyncActivity)state.Activity).State);
            Assert.Equal("u3", state.UserId);

            // The here-now list names "a" twice, first syncing and then not. The test expects
            // UserId to be the first entry's, and "a" to stay true despite the later "False".
            var hereNow = new NotificationHereNowMessage
            {
                Message = "[{\"Uuid\":\"a\",\"State\":{\"swc\":\"True\"}},{\"Uuid\":\"b\",\"State\":{\"swc\":\"False\"}},{\"Uuid\":\"a\",\"State\":{\"swc\":\"False\"}}]",
            }.Parse();
            Assert.Equal("a", hereNow.UserId);
            Assert.True(hereNow.AllActivities["a"]);
            Assert.False(hereNow.AllActivities["b"]);

            // Activities are told apart by their "Type". "model.sync" yields a ModelSyncActivity
            // with the named state, while an unknown type such as "model.open" throws
            // NotSupportedException.
            var activity = WorksharingActivityMessageSerializer.Deserialize("{\"UserId\":\"u4\",\"Activity\":{\"Type\":\"model.sync\",\"State\":\"Syncing\"}}");
            Assert.Equal(ModelSyncState.Syncing, Assert.IsType<ModelSyncActivity>(activity.Activity).State);
            Assert.Throws<NotSupportedException>(() => WorksharingActivityMessageSerializer.Deserialize("{\"Activity\":{\"Type\":\"model.open\"}}"));

            // A channel status other than "expired" does not count as expired.
            Assert.False(NotificationMessageWrapper.Deserialize("{\"ChannelStatus\":[\"Available\"]}").ChannelExpired);
            // A config that sets only the subscribe key is expected to be invalid.
            Assert.False(new PubNubConfig { mNotificationSubscribeKey = "sub" }.IsValid());
        }

        /// <summary>A sync queue service whose queue has just changed.</summary>
        private class SyncQueues : ICloudWorksharingClientProvider<ISyncQueueClient>, ISyncQueueClient
        {
            /// <summary>
            /// Every region gets this same object, which also answers the queue requests.
            /// </summary>
            public ISyncQueueClient GetClient(string region) => this;
            /// <summary>
            /// LastUpdated is the current time on every call, so each poll finds a newly changed
            /// queue.
            /// </summary>
            public Task<GetSyncQueueResponse> GetSyncQueueAsync(GetSyncQueueRequest request, CancellationToken cancellationToken) =>
                Task.FromResult(new GetSyncQueueResponse { SyncQueue = new SyncQueue { LastUpdated = DateTime.UtcNow } });
        }

        /// <summary>A model's notification channel, whose messages the test hands in.</summary>
        private class Channel : IPubNubProxy, ICloudWorksharingClientProvider<INotificationClient>, INotificationClient
        {
            /// <summary>
            /// SubscribeWithPresence sets this to the provider's handler, and the test calls it to
            /// hand in a message; it stays null until the provider has subscribed.
            /// </summary>
            public Action<NotificationMessage> Deliver;
            /// <summary>
            /// Every region gets this same object, and the channel request always answers
            /// "model-channel".
            /// </summary>
            public INotificationClient GetClient(string region) => this;
            public Task<GetChannelResponseV2> GetChannelV2Async(GetChannelRequestV2 request) => Task.FromResult(new GetChannelResponseV2 { ChannelId = "model-channel" });
            public Task<GetChannelConfigurationResponse> GetChannelConfigurationAsync(GetChannelConfigurationRequest request) => throw new NotSupportedException();
            public void Initialize(PubNubConfig config, string userId, string username) { }
            public void Cleanup() { }
            public void SubscribeWithPresence(string channelId, Action<NotificationMessage> handleMessageFunc) => Deliver = handleMessageFunc;
            public void Unsubscribe(string channelId) { }
            public void SetState(string channelId, Dictionary<string, object> state) { }
        }

        private class Observer : ISyncQueueUpdatedEventObserver, ISyncWithCentralEventObserver
        {
            /// <summary>
            /// Each observer gets a fresh id, which is used to unregister it.
            /// </summary>
            public Guid ObserverId { get; } = Guid.NewGuid();
            /// <summary>
            /// Runs after each event is counted; it does nothing unless a test replaces it.
            /// </summary>
            public Action Told = () => { };
            /// <summary>
            /// Counts events of both kinds together and is read only after the provider has
            /// finished announcing.
            /// </summary>
            public int Events;
            public void OnEventAsync(SyncQueueUpdatedEvent evt) { Events++; Told(); }
            public void OnEventAsync(SyncWithCentralEvent evt) { Events++; Told(); }
            public void OnErrorAsync(EventingError err) { }
        }

        [Fact]
        public void AnObserverLeavingWhileTheQueueIsAnnouncedLeavesTheOthersTold()
        {
            // Region "US", project "project" and model "model" go straight to the provider; its
            // first argument is null.
            var provider = new CloudSyncQueueUpdatedEventingProvider(null, new SyncQueues(), "US", "project", "model");
            var leaving = new Observer();
            var staying = new Observer();
            // The first one told unregisters from another thread, as a closing view would.
            leaving.Told = () => Task.Run(() => provider.RemoveObserverAsync(leaving.ObserverId)).Wait();
            // AddObserverAsync is not waited on here, unlike in the sync provider test below.
            provider.AddObserverAsync(leaving);
            provider.AddObserverAsync(staying);
            // Runs one poll directly by reflection on the private Poll method, passing a single
            // null argument. The assertions below rely on the observers having been told by the
            // time it returns.
            typeof(CloudSyncQueueUpdatedEventingProvider).GetMethod("Poll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(provider, new object[] { null });
            provider.RemoveObserverAsync(staying.ObserverId);
            // Both observers are told exactly once: the removal during the announcement neither
            // skips the remaining observer nor tells it twice.
            Assert.Equal(1, leaving.Events);
            Assert.Equal(1, staying.Events);
        }

        [Fact]
        public void AnObserverLeavingWhileASyncIsAnnouncedLeavesTheOthersTold()
        {
            var channel = new Channel();
            // The Channel object serves as both the proxy and the notification client provider;
            // the other arguments are nulls, two fresh GUIDs and region "US".
            var provider = new CloudSyncWithCentralEventingProvider(null, null, channel, channel, Guid.NewGuid(), Guid.NewGuid(), "US");
            var leaving = new Observer();
            var staying = new Observer();
            // Told blocks the announcing thread until a removal run on another thread completes.
            // The test therefore only finishes if removal does not wait for the announcement in
            // progress, since a lock held across that announcement would deadlock here.
            leaving.Told = () => Task.Run(() => provider.RemoveObserverAsync(leaving.ObserverId)).Wait();
            // Here AddObserverAsync returns a task, which is waited on so both observers are in
            // place before the message is handed in.
            provider.AddObserverAsync(leaving).Wait();
            provider.AddObserverAsync(staying).Wait();
            // Deliver is set only once the provider has subscribed to the channel. A message with
            // a "uuid" and no "swc" parses as that user having synced.
            channel.Deliver(new NotificationMessage { Message = "{\"uuid\":\"u2\"}" });
            Assert.Equal(1, leaving.Events);
            Assert.Equal(1, staying.Events);
        }
    }
}
