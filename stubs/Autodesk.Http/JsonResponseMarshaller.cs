// Stand-in for the maker's REST client library: reads a JSON body into the typed response, with the answer's status.
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Http
{
    public class JsonResponseMarshaller<TResponse> : IMarshaller<HttpResponseMessage, IRestResponse>
        where TResponse : IRestResponse
    {
        public async Task<IRestResponse> MarshalAsync(IRestClientContext context, HttpResponseMessage input, CancellationToken ct)
        {
            var body = input.Content == null ? string.Empty : await input.Content.ReadAsStringAsync().ConfigureAwait(false);
            JObject json;
            try
            {
                json = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            }
            catch (JsonException)
            {
                json = new JObject();
            }
            if (typeof(Fluent.IJsonResponse).IsAssignableFrom(typeof(TResponse)))
            {
                var headers = new JObject();
                foreach (var header in input.Headers)
                {
                    headers[header.Key] = string.Join(",", header.Value);
                }
                json = new JObject { ["Body"] = json, ["Headers"] = headers };
            }
            else if (typeof(TResponse).GetProperty("Headers")?.PropertyType == typeof(System.Collections.Generic.IDictionary<string, string>))
            {
                // A response that keeps its headers gets those the service set (not the web server's name, date and connection).
                var transport = new[] { "Server", "Date", "Connection", "Keep-Alive", "Transfer-Encoding" };
                json["Headers"] = new JObject(input.Headers.Where(header => !transport.Contains(header.Key))
                    .Select(header => new JProperty(header.Key, string.Join(",", header.Value))));
            }
            json["StatusCode"] = (int)input.StatusCode;
            return json.ToObject<TResponse>();
        }
    }
}
