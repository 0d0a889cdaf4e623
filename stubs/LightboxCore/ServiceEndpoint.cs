// Stand-in for the viewer core library: where its clients reach the cloud. No cloud is reached here: the host's
// setting "LightboxServiceEndpoint" points them at a service on this machine (README: stubs/CloudConfigService).
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LightboxCore
{
    public static class ServiceEndpoint
    {
        /// <summary>Stand-in plumbing: the service's address, from the host's setting; a test may set it.</summary>
        public static Uri Address { get; set; } = new Uri(ConfigurationManager.AppSettings["LightboxServiceEndpoint"] ?? "http://localhost:48085/");

        private static readonly HttpClient s_client = new HttpClient();

        /// <summary>GETs a path of the service and reads its JSON; null when the service has no such resource.</summary>
        public static async Task<T> GetAsync<T>(string path, string token) where T : class
        {
            var body = await GetBytesAsync(path, token).ConfigureAwait(false);
            if (body == null)
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(body));
            }
            catch (JsonException e)
            {
                throw new DM.DeserializationException(e.Message);
            }
        }

        /// <summary>GETs a path of the service and reads its body; null when the service has no such resource.</summary>
        public static async Task<byte[]> GetBytesAsync(string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, new Uri(Address, path));
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token ?? string.Empty);
            HttpResponseMessage response;
            try
            {
                response = await s_client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                throw new DM.ApiRequestException(e.Message);
            }
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new DM.ApiRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}");
            }
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }
    }
}
