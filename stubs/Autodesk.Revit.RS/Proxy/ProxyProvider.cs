// Stand-in for the cloud model server's client-server library: hands out proxies to a service at an endpoint: a channel over HTTP, buffered or streamed, kept
// for reuse until the cache is cleared (as it is after each failed call).
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using Autodesk.C4R.Model.Common.ClientServer.Proxy.Configurations;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    public class ProxyProvider
    {
        public static ProxyProvider Instance { get; } = new ProxyProvider();

        private readonly ConcurrentDictionary<string, object> _factories = new ConcurrentDictionary<string, object>();

        public IClientProxy<T> GetStreamedProxy<T>(EndpointElement endpoint, bool useCache) where T : class => GetProxy<T>(endpoint, TransferMode.Streamed, useCache);

        public IClientProxy<T> GetBufferedProxy<T>(EndpointElement endpoint, bool useCache) where T : class => GetProxy<T>(endpoint, TransferMode.Buffered, useCache);

        public void ClearProxyCache()
        {
            foreach (var factory in _factories.Values)
                ((ICommunicationObject)factory).Abort();
            _factories.Clear();
        }

        private IClientProxy<T> GetProxy<T>(EndpointElement endpoint, TransferMode mode, bool useCache) where T : class
        {
            var uri = new UriBuilder(endpoint.Scheme, endpoint.Host, endpoint.Port == 0 ? -1 : endpoint.Port, endpoint.Path).Uri;
            string key = typeof(T).FullName + "|" + mode + "|" + uri;
            ChannelFactory<T> factory = useCache ? (ChannelFactory<T>)_factories.GetOrAdd(key, _ => CreateFactory<T>(uri, mode)) : CreateFactory<T>(uri, mode);
            return new ClientProxy<T>(factory.CreateChannel());
        }

        private static ChannelFactory<T> CreateFactory<T>(Uri uri, TransferMode mode)
        {
            var binding = new BasicHttpBinding(uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
            {
                TransferMode = mode,
                MaxReceivedMessageSize = mode == TransferMode.Streamed ? long.MaxValue : 0x000A0000 * 16,
            };
            var factory = new ChannelFactory<T>(binding, new EndpointAddress(uri));
            factory.Endpoint.EndpointBehaviors.Add(new AuthHeaderInserter());
            return factory;
        }

        private class ClientProxy<T> : IClientProxy<T>
        {
            public ClientProxy(T proxy)
            {
                Proxy = proxy;
            }

            public T Proxy { get; }

            public void Dispose()
            {
                var channel = (ICommunicationObject)Proxy;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
