// Stand-in for the host's API: a cloud folder as the host's cloud browser lists it.
namespace Autodesk.Revit.DB.ForgeDM
{
    public class CloudFolder
    {
        public CloudFolder(string id, string name) { Id = id; Name = name; }

        public string Id { get; }
        public string Name { get; }
    }
}
