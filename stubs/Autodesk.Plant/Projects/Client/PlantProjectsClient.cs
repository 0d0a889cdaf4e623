// Stand-in for the maker's plant cloud client libraries: the plant projects client over HTTP:
//   GET  hubs                        the user's hubs
//   POST hubs/HUB/projects/jobs      starts the job that lists the hub's projects ({"jobId"})
// and, at the storage options' host, GET buckets/BUCKET/objects/OBJECT (in the project's storage namespace) for a download.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client.Models;
using Autodesk.Storage.Client;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Plant.Projects.Client
{
    /// <summary>
    /// Builds two connections from the projects and storage options; hubs and the project-listing
    /// job go through the projects one, downloads through storage with the project's namespace
    /// header. DownloadFile streams the body into the request's file and returns true once it
    /// completes.
    /// </summary>
    internal class PlantProjectsClient : IPlantProjectsClient
    {
        private readonly PlantServiceConnection m_projects;
        private readonly PlantServiceConnection m_storage;

        public PlantProjectsClient(IOptions<PlantProjectsThreeLeggedOptions> options, IOptions<StorageThreeLeggedOptions> storage)
        {
            var value = options.Value;
            m_projects = new PlantServiceConnection(value.RestClientOptions, value.DesktopTokenProvider, value.DesktopTokenInvalidate);
            var store = storage.Value;
            m_storage = new PlantServiceConnection(store.RestClientOptions, store.DesktopTokenProvider, store.DesktopTokenInvalidate);
        }

        public async Task<IEnumerable<A360Hub>> GetA360Hubs()
        {
            var response = await m_projects.SendAsync(HttpMethod.Get, "hubs", CancellationToken.None).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<List<A360Hub>>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
        }

        public async Task<string> GetA360HubProjects(string hubId)
        {
            var response = await m_projects.SendAsync(HttpMethod.Post, "hubs/" + System.Uri.EscapeDataString(hubId) + "/projects/jobs", CancellationToken.None).ConfigureAwait(false);
            return (string)JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false))["jobId"];
        }

        public async Task<bool> DownloadFile(DownloadFileRequest request, CancellationToken cancellationToken)
        {
            var path = "buckets/" + System.Uri.EscapeDataString(request.BucketKey) + "/objects/" + System.Uri.EscapeDataString(request.ObjectKey);
            var response = await m_storage.SendAsync(HttpMethod.Get, path, cancellationToken, ("x-ads-acm-namespace", request.AcmNamespace)).ConfigureAwait(false);
            using (var file = File.Create(request.FileName))
            {
                await response.Content.CopyToAsync(file).ConfigureAwait(false);
            }
            return true;
        }
    }
}
