// Stand-in for the render service's client contracts: a submitted job's id and the name of its view.
namespace Autodesk.RaaS.API.RequestResponse
{
    public class JobIdNamePair
    {
        public JobIdNamePair(string id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public string id;
        public string name;
    }
}
