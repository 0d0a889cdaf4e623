/*
 * Looks up one project by key in the Projects set of the P360 OData service for Region and returns
 * it in a GetProjectInfoResponse. The async lookup runs on the thread pool and the method blocks
 * until it finishes, so a failed call surfaces from Result as an AggregateException.
 */
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System.Threading.Tasks;


namespace PnIDModeler.Web
{
    public class GetProjectInfoRequest : P360Request
    {
        public GetProjectInfoRequest(string region, string prjId)
        {
            Region = region;
            ProjectId = prjId;
        }

        public string Region
        {
            get;
            set;
        }

        public string ProjectId
        {
            get;
            set;
        }

        public override P360Response GetResponseImpl()
        {
            var projects = Task.Run(() =>
            {
                return P360SimpleODataClient.CreateClient(Region).For<ProjectInfo>("Projects").Key(ProjectId).FindEntryAsync();
            }).Result;

            return new GetProjectInfoResponse() { Project = projects };
        }
    }
}
