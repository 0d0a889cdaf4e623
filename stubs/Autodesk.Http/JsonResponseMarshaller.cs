// Stand-in for the maker's REST client library: reads a JSON body into the typed response, with the answer's status.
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
            json["StatusCode"] = (int)input.StatusCode;
            return json.ToObject<TResponse>();
        }
    }
}
