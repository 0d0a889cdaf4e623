// Stand-in for the host's API: raised when the host's cloud browser wants a hub's projects; a handler sets them.
using System.Collections.Generic;
using Autodesk.Revit.DB.ForgeDM;

namespace Autodesk.Revit.DB.Events
{
    public class GetProjectsRequestedEventArgs : RevitAPIEventArgs
    {
        public GetProjectsRequestedEventArgs(string hubId, string region) { HubId = hubId; Region = region; }

        public string HubId { get; }
        public string Region { get; }

        /// <summary>Stand-in plumbing: the projects set, or null.</summary>
        public IList<CloudProject> Projects { get; private set; }

        public void SetProjects(IList<CloudProject> projects) => Projects = projects;
    }
}
