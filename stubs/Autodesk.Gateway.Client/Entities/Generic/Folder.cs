// Stand-in for the cloud gateway's REST client library: a folder of a project; its id is a URN.
namespace Autodesk.Gateway.Client.Entities.Generic
{
    public class Folder
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
