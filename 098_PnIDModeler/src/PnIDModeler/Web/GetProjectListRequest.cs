/*
 * Lists the projects the P360 OData service returns for Region, reading the Projects feed page by
 * page until no next-page link remains. A single ODataFeedAnnotations instance carries the link
 * between calls. Each page is fetched on the thread pool and waited on synchronously.
 */
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace PnIDModeler.Web
{
    public class GetProjectsListRequest : P360Request
    {
        internal GetProjectsListRequest(string region)
        {
            Region = region;
        }

        public string Region
        {
            get;
            set;
        }

        public override P360Response GetResponseImpl()
        {
            var annotations = new ODataFeedAnnotations();
            var result0 = Task.Run(() =>
            {
                return P360SimpleODataClient.CreateClient(Region).For<ProjectInfo>("Projects").FindEntriesAsync(annotations);
            });

            var items = result0.Result;
            var list = new List<ProjectInfo>(items);

            while (annotations.NextPageLink != null)
            {
                var result = Task.Run(() =>
                {
                    return P360SimpleODataClient.CreateClient(Region).For<ProjectInfo>("Projects").FindEntriesAsync(annotations.NextPageLink, annotations);
                });

                items = result.Result;
                list.AddRange(items);
            }
            // ToList copies the collected projects into a new list before it is handed out.
            return new GetProjectsListResponse() { ProjectsList = list.ToList<ProjectInfo>() };
        }
    }

    /// <summary>
    /// Result type for GetProjectsListRequest; it is declared internal, so it is visible by name
    /// only inside this assembly.
    /// </summary>
    internal class GetProjectsListResponse : P360Response
    {
        public List<ProjectInfo> ProjectsList { get; internal set; }
    }
}
