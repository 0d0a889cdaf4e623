// Stand-in for the maker's plant cloud client libraries: how the plant clients call a service: at the options' host,
// with their default headers, timeout and the signed-in user's bearer token; a refused call throws PlantException.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Exceptions;
using Newtonsoft.Json.Linq;

namespace Autodesk.Plant.Common
{
    internal class PlantServiceConnection
    {
        private readonly RestClientOptions m_options;
        private readonly Func<IRestClientContext, Task<string>> m_token;
        private readonly Action m_invalidate;

        public PlantServiceConnection(RestClientOptions options, Func<IRestClientContext, Task<string>> token, Action invalidate)
        {
            m_options = options;
            m_token = token;
            m_invalidate = invalidate;
        }

        public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, CancellationToken cancellationToken, params (string Name, string Value)[] headers)
        {
            var host = m_options.Host;
            var root = new UriBuilder(host.Scheme, host.Host, host.Port ?? -1, host.Path ?? string.Empty).Uri.AbsoluteUri;
            var client = new HttpClient { Timeout = m_options.Timeout };
            var request = new HttpRequestMessage(method, new Uri(new Uri(root.EndsWith("/") ? root : root + "/"), path));
            foreach (var header in m_options.DefaultHeaders)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            foreach (var header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Name, header.Value);
            }
            var token = m_token == null ? null : await m_token(null).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return response;
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                m_invalidate?.Invoke();
            }
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var code = PlantErrorCode.Unknown;
            try
            {
                Enum.TryParse((string)JObject.Parse(text)["code"], out code);
            }
            catch (Exception)
            {
            }
            throw new PlantException(response.StatusCode, code, $"The plant service answered {(int)response.StatusCode} ({response.StatusCode}): {text}");
        }
    }
}
