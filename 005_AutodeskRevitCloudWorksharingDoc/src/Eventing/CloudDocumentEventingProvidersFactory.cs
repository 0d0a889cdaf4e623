/*
 * Builds the eventing objects for one cloud document. It reads the document's cloud model path for
 * the project GUID, model GUID and region, or its project id and model URN, and passes them with
 * the shared services it was built with to a sync-with-central provider or a sync-queue polling
 * provider. Every sync-with-central provider it creates gets the same messaging proxy. So the
 * proxy initialization and cleanup exposed here apply to all of them. The proxy is configured from
 * a channel configuration response plus an origin read from cloud configuration.
 */
using Autodesk.C4R.Model.Client;
using Autodesk.Gateway.Client.Notification;
using Autodesk.Gateway.Client.Notification.Requests;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.DB;
using Autodesk.Revit.DocumentExtensions;
using Autodesk.Revit.DocumentExtensions.Eventing;
using System;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing
{
    public class CloudDocumentEventingProvidersFactory : IDocumentEventingProvidersFactory
    {
        private readonly ControlledApplication _controlledApplication;
        private readonly ICloudWorksharingJournalLogger _journalLogger;
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;
        private readonly ICloudWorksharingClientProvider<INotificationClient> _gatewayNotificationClientProvider;
        private readonly ICloudWorksharingClientProvider<ISyncQueueClient> _modelSyncQueueClientProvider;

        private readonly IPubNubProxy _pubNubProxy;

        public CloudDocumentEventingProvidersFactory(
            ControlledApplication controlledApplication,
            ICloudWorksharingJournalLogger journalLogger,
            ICloudConfigurationProvider cloudConfigurationProvider,
            ICloudWorksharingClientProvider<INotificationClient> gatewayNotificationClientProvider,
            ICloudWorksharingClientProvider<ISyncQueueClient> modelSyncQueueClientProvider,
            IPubNubProxy pubNubProxy
            )
        {
            _controlledApplication = controlledApplication;
            _journalLogger = journalLogger;
            _cloudConfigurationProvider = cloudConfigurationProvider;
            _gatewayNotificationClientProvider = gatewayNotificationClientProvider;
            _modelSyncQueueClientProvider = modelSyncQueueClientProvider;
            _pubNubProxy = pubNubProxy;
        }

        /// <summary>
        /// Returns the same provider instance in both tuple slots. So the dispatcher that delivers
        /// events and the emitter that publishes sync state share one channel id and one observer
        /// set, and the emitter writes to the channel the dispatcher subscribed.
        /// </summary>
        public (ISyncWithCentralEventDispatcher, ISyncWithCentrralEventEmitter) CreateSyncWithCentralEventDispatcherAndEmitter(Document document)
        {
            var modelPath = document.GetCloudModelPath();
            var projectGuid = modelPath.GetProjectGUID();
            var modelGuid = modelPath.GetModelGUID();
            var region = modelPath.Region;
            var provider = new CloudSyncWithCentralEventingProvider(_controlledApplication, _cloudConfigurationProvider, _gatewayNotificationClientProvider, _pubNubProxy, projectGuid, modelGuid, region);
            return (provider, provider);
        }

        /// <summary>
        /// Identifies the model by project id and model URN rather than GUIDs. Each call creates an
        /// independent provider with its own polling timer and its own last-seen timestamp.
        /// </summary>
        public ISyncQueueUpdatedEventDispatcher CreateSyncQueueUpdatedEventDispatcher(Document document)
        {
            var region = document.GetCloudModelPath().Region;
            var projectId = document.GetProjectId();
            var modelUrn = document.GetCloudModelUrn();
            return new CloudSyncQueueUpdatedEventingProvider(_journalLogger, _modelSyncQueueClientProvider, region, projectId, modelUrn);
        }

        /// <summary>
        /// This API is temporary to enable DE to test eventing.
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        public void InitializeSyncWithCentralEventing_Temp(object? config, string userId, string userName)
        {
            // The as-cast turns anything that is not a GetChannelConfigurationResponse, including
            // null, into null, which leads to the ArgumentException below.
            var channelConfiguration = config as GetChannelConfigurationResponse;
            if (channelConfiguration == null)
            {
                throw new ArgumentException("Excepting an object GetChannelResponse");
            }
            // Blocks the calling thread until the origin lookup completes. A faulted lookup
            // surfaces from Result as an AggregateException, before any proxy state is touched.
            var origin = _cloudConfigurationProvider.GetPubNubOriginAsync().Result;
            // Copies the response's subscribe key, cipher key, heartbeat interval and presence
            // timeout onto the proxy configuration. The presence timeout becomes the proxy's
            // general timeout.
            var config2 = new PubNubConfig
            {
                mOrigin = origin,
                mNotificationSubscribeKey = channelConfiguration!.SubscribeKey,
                mNotificationCipherKey = channelConfiguration.CipherKey,
                mHeartbeatInterval = channelConfiguration.HeartbeatInterval,
                mTimeout = channelConfiguration.PresenceTimeout
            };
            // This proxy instance is also held by every sync-with-central provider from this
            // factory. Initializing it here therefore affects the channels they subscribe to and
            // publish state on.
            _pubNubProxy.Initialize(config2, userId, userName);
        }

        /// <summary>
        /// This API is temporary to enable DE to test eventing
        /// </summary>
        public void CleanupSycnWithCentralEventing_Temp()
        {
            // Cleans up the shared proxy that the sync-with-central providers subscribe,
            // unsubscribe and set state through.
            _pubNubProxy.Cleanup();
        }
    }
}
