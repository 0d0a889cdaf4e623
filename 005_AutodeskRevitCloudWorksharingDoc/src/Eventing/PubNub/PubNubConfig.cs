namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub
{
    /// <summary>
    /// Connection settings for the PubNub proxy; the m-prefixed names are kept as they stand.
    /// </summary>
    public class PubNubConfig
    {
        public string? mOrigin { get; set; }
        public string mNotificationSubscribeKey { get; set; }
        public string mNotificationCipherKey { get; set; }
        public int mTimeout { get; set; }
        public int mHeartbeatInterval { get; set; }

        public PubNubConfig()
        {
            // Null origin leaves the choice of host to the proxy.
            mOrigin = null;
            mNotificationSubscribeKey = string.Empty;
            mNotificationCipherKey = string.Empty;
            // Defaults apply when not overridden: 60 for presence timeout and 29 for heartbeat, so
            // the heartbeat fires before the timeout expires.
            mTimeout = 60;
            mHeartbeatInterval = 29;
        }

        /// <summary>
        /// This is to verify if the pubnub config is valid duing testing
        /// Subscribe key and cipher key are required
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(mNotificationSubscribeKey) && !string.IsNullOrEmpty(mNotificationCipherKey);
        }

    }
}
