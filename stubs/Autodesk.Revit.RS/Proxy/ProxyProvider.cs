// Stand-in for the cloud model server's client-server library: hands out proxies to a service at an endpoint, kept for reuse until the
// cache is cleared (as it is after each failed call). A call goes to the service as JSON over HTTP ({"operation", "arguments"}), with the
// signed-in user's authorization; the answer's "result" comes back as the operation's task, its "fault" as the FaultException of that
// fault contract; a map whose keys are no strings goes as a list of {"Key", "Value"}. (This machine's WCF client can't carry the contracts'
// task-based operations.)
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Common.ClientServer.Proxy.Configurations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.RS.Common.ClientServer.Proxy
{
    /// <summary>
    /// Both proxy getters build the same kind of proxy: the endpoint's parts give a URI (port 0
    /// means the scheme's default), and a transparent proxy of the contract type sends every call
    /// through JsonServiceProxy.Invoke, which posts the call and hands back the answer task as the
    /// method's return value. Cached proxies are keyed by the contract's full name and the URI. A
    /// fault name is matched to a type of this assembly by its short name; an unknown name, or a
    /// failed status without a fault, becomes a CommunicationException that carries the status
    /// code.
    /// </summary>
    public class ProxyProvider
    {
        public static ProxyProvider Instance { get; } = new ProxyProvider();

        private static readonly HttpClient s_http = new HttpClient();
        private static readonly JsonSerializer s_json = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new KeyedMapConverter() } });
        private readonly ConcurrentDictionary<string, object> _proxies = new ConcurrentDictionary<string, object>();

        public IClientProxy<T> GetStreamedProxy<T>(EndpointElement endpoint, bool useCache) where T : class => GetProxy<T>(endpoint, useCache);

        public IClientProxy<T> GetBufferedProxy<T>(EndpointElement endpoint, bool useCache) where T : class => GetProxy<T>(endpoint, useCache);

        public void ClearProxyCache() => _proxies.Clear();

        private IClientProxy<T> GetProxy<T>(EndpointElement endpoint, bool useCache) where T : class
        {
            var uri = new UriBuilder(endpoint.Scheme, endpoint.Host, endpoint.Port == 0 ? -1 : endpoint.Port, endpoint.Path).Uri;
            T Create() => (T)new JsonServiceProxy(typeof(T), uri).GetTransparentProxy();
            var proxy = useCache ? (T)_proxies.GetOrAdd(typeof(T).FullName + "|" + uri, _ => Create()) : Create();
            return new ClientProxy<T>(proxy);
        }

        private class JsonServiceProxy : RealProxy
        {
            private readonly Uri _uri;

            public JsonServiceProxy(Type contract, Uri uri) : base(contract)
            {
                _uri = uri;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                var operation = method.GetCustomAttribute<OperationContractAttribute>()?.Name ?? method.Name;
                var answer = SendAsync(operation, call.Args);
                object result = method.ReturnType == typeof(Task) ? answer
                    : typeof(JsonServiceProxy).GetMethod(nameof(As), BindingFlags.NonPublic | BindingFlags.Static)
                        .MakeGenericMethod(method.ReturnType.GetGenericArguments()[0]).Invoke(null, new object[] { answer });
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            private static async Task<T> As<T>(Task<JToken> answer) => (await answer.ConfigureAwait(false)).ToObject<T>(s_json);

            private async Task<JToken> SendAsync(string operation, object[] arguments)
            {
                var request = new HttpRequestMessage(HttpMethod.Post, _uri)
                {
                    Content = new StringContent(JObject.FromObject(new { operation, arguments }, s_json).ToString(Formatting.None), Encoding.UTF8, "application/json"),
                };
                if (!string.IsNullOrEmpty(AuthHeaderInserter.OAuthHeader))
                    request.Headers.TryAddWithoutValidation("Authorization", AuthHeaderInserter.OAuthHeader);
                if (!string.IsNullOrEmpty(AuthHeaderInserter.IdToken))
                    request.Headers.TryAddWithoutValidation("x-id-token", AuthHeaderInserter.IdToken);
                using (var response = await s_http.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var body = text.TrimStart().StartsWith("{") ? JObject.Parse(text) : new JObject { ["message"] = text };
                    if (body["fault"] is JToken fault)
                    {
                        var faultType = typeof(ProxyProvider).Assembly.GetTypes().FirstOrDefault(t => t.Name == (string)fault)
                            ?? throw new CommunicationException($"{(int)response.StatusCode}: {(string)body["message"]}");
                        var exception = typeof(FaultException<>).MakeGenericType(faultType)
                            .GetConstructor(new[] { faultType, typeof(FaultReason) })
                            .Invoke(new[] { Activator.CreateInstance(faultType), new FaultReason((string)body["message"] ?? (string)fault) });
                        throw (Exception)exception;
                    }
                    if (!response.IsSuccessStatusCode)
                        throw new CommunicationException($"{(int)response.StatusCode}: {(string)body["message"]}");
                    return body["result"] ?? JValue.CreateNull();
                }
            }
        }

        /// <summary>A dictionary whose keys are objects, as a list of its pairs.</summary>
        private class KeyedMapConverter : JsonConverter
        {
            private static Type[] Pair(Type type) =>
                type.GetInterfaces().Concat(new[] { type }).FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IDictionary<,>))?.GetGenericArguments();

            public override bool CanConvert(Type objectType) => Pair(objectType) is Type[] pair && pair[0] != typeof(string);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartArray();
                foreach (System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)value)
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("Key");
                    serializer.Serialize(writer, entry.Key);
                    writer.WritePropertyName("Value");
                    serializer.Serialize(writer, entry.Value);
                    writer.WriteEndObject();
                }
                writer.WriteEndArray();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var pair = Pair(objectType);
                var map = (System.Collections.IDictionary)Activator.CreateInstance(objectType.IsInterface ? typeof(System.Collections.Generic.Dictionary<,>).MakeGenericType(pair) : objectType);
                foreach (JObject entry in JArray.Load(reader))
                {
                    map[entry["Key"].ToObject(pair[0], serializer)] = entry["Value"].ToObject(pair[1], serializer);
                }
                return map;
            }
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
            }
        }
    }
}
