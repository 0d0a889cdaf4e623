// Stand-in for the PubNub real-time messaging client (not served by the package registry here): a client. It reaches the service its configuration's origin names;
// what it receives is handed to its listeners in order, on a thread of its own, as the service's replies arrive.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PubnubApi
{
    public class Pubnub
    {
        private readonly List<SubscribeCallbackExt> m_listeners = new List<SubscribeCallbackExt>();
        private readonly object m_lock = new object();
        private Task m_deliveries = Task.CompletedTask;

        public Pubnub(PNConfiguration configuration)
        {
            Configuration = configuration;
            Network = PubnubNetwork.Of(configuration.Origin, configuration.SubscribeKey);
        }

        internal PNConfiguration Configuration { get; }
        internal PubnubNetwork Network { get; }
        internal string Uuid => Configuration.UserId.ToString();

        public bool AddListener(SubscribeCallbackExt listener)
        {
            lock (m_lock) m_listeners.Add(listener);
            return true;
        }

        public bool RemoveListener(SubscribeCallbackExt listener)
        {
            lock (m_lock) return m_listeners.Remove(listener);
        }

        public SubscribeOperation<T> Subscribe<T>() => new SubscribeOperation<T>(this);

        public UnsubscribeOperation<T> Unsubscribe<T>() => new UnsubscribeOperation<T>(this);

        public SetStateOperation SetPresenceState() => new SetStateOperation(this);

        public HereNowOperation HereNow() => new HereNowOperation(this);

        /// <summary>Hands something received to the client, after what it received before.</summary>
        internal void Deliver(Action<SubscribeCallbackExt> toListener) => Deliver(() =>
        {
            SubscribeCallbackExt[] listeners;
            lock (m_lock) listeners = m_listeners.ToArray();
            foreach (var listener in listeners)
            {
                toListener(listener);
            }
        });

        internal void Deliver(Action reply)
        {
            lock (m_lock)
            {
                m_deliveries = m_deliveries.ContinueWith(_ => reply(), TaskScheduler.Default);
            }
        }
    }
}
