// Stand-in for the maker's plant cloud client libraries: the plant projects service: the user's hubs, the projects of
// a hub (gathered by a job of the notification service) and the download of a project's file from storage.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Projects.Client.Models;

namespace Autodesk.Plant.Projects.Client
{
    public interface IPlantProjectsClient
    {
        Task<IEnumerable<A360Hub>> GetA360Hubs();

        /// <summary>Starts the job that lists the hub's projects; returns the job's id.</summary>
        Task<string> GetA360HubProjects(string hubId);

        /// <summary>Saves the storage object to the request's file; false when it could not be saved.</summary>
        Task<bool> DownloadFile(DownloadFileRequest request, CancellationToken cancellationToken);
    }
}
