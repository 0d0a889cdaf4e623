// Stand-in for the maker's plant cloud client libraries: the notification client over HTTP: GET jobs/JOB, the job as it stands.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common;
using Autodesk.Plant.Common.Entities;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Autodesk.Plant.Notification.Client
{
    internal class PlantNotificationClient : IPlantNotificationClient
    {
        private readonly PlantServiceConnection m_service;

        public PlantNotificationClient(IOptions<PlantNotificationThreeLoggedOptions> options)
        {
            var value = options.Value;
            m_service = new PlantServiceConnection(value.RestClientOptions, value.DesktopTokenProvider, value.DesktopTokenInvalidate);
        }

        public async Task<PlantNotificationJob> GetJob(string jobId)
        {
            var response = await m_service.SendAsync(HttpMethod.Get, "jobs/" + Uri.EscapeDataString(jobId), CancellationToken.None).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<PlantNotificationJob>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }
    }
}
