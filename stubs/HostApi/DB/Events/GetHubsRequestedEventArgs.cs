// Stand-in for the host's API: raised when the host's cloud browser wants the user's hubs; a handler sets them.
using System.Collections.Generic;
using Autodesk.Revit.DB.ForgeDM;

namespace Autodesk.Revit.DB.Events
{
    public class GetHubsRequestedEventArgs : RevitAPIEventArgs
    {
        /// <summary>Stand-in plumbing: the hubs set, or null.</summary>
        public IList<CloudHub> Hubs { get; private set; }

        public void SetHubs(IList<CloudHub> hubs) => Hubs = hubs;
    }
}
