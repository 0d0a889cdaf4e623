// Stand-in for the cloud gateway's REST client library: an account (hub) the user can reach, and its region.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class Hub
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Region { get; set; }
    }
}
