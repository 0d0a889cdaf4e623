/*
 * Fetches the P&ID line groups of one project and drawing from the P360 OData service, reads every
 * result page, and returns them in a GetPipeLineGroupsResponse. GetResponseImpl builds a client
 * for Region, goes from Projects(ProjectId) to the PnID dataset and its LineGroups, and blocks on
 * each async query. One ODataFeedAnnotations object is shared by all the queries. Each call
 * overwrites its NextPageLink, and that link drives the paging loop.
 */
using Autodesk.ProcessPower.P360.Data;
using Simple.OData.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace PnIDModeler.Web
{
    public class GetPipeLineGroupsRequest : P360Request
    {
        string m_projectId, m_drawingId;

        internal GetPipeLineGroupsRequest(string region, string prjId, string drawingId)
        {
            Region = region;
            m_projectId = prjId;
            m_drawingId = drawingId;
        }

        public string Region
        {
            get;
            set;
        }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public string DrawingId
        {
            get { return m_drawingId; }
            set { m_drawingId = value; }
        }

        public override P360Response GetResponseImpl()
        {
            // Each FindEntriesAsync call fills this in; a non-null NextPageLink means the server
            // holds more results.
            var annotations = new ODataFeedAnnotations();

            // Task.Run moves the async query onto the thread pool, so blocking on Result below
            // does not wait on a continuation posted to the caller's synchronization context. A
            // failure surfaces as an AggregateException.
            var result0 = Task.Run(() =>
            {
                return P360SimpleODataClient
                    .CreateClient(Region)
                    .For<ProjectInfo>("Projects")
                    .Key(ProjectId).NavigateTo(p => p.DataSets)
                    .Key("PnID")
                    .As<PnIdDataSetInfo>(null)
                    .NavigateTo(p => p.LineGroups)
                    .Filter(p => p.Drawings.Any(y => y.Id == DrawingId))
                    .WithProperties(p => p.Properties)
                    .FindEntriesAsync(annotations);
            });

            var items = result0.Result;
            var list = new List<PnIdLineGroup>(items);

            while (annotations.NextPageLink != null)
            {
                var result = Task.Run(() =>
                {
                    return P360SimpleODataClient
                        .CreateClient(Region)
                        .For<ProjectInfo>("Projects")
                        .Key(ProjectId)
                        .NavigateTo(p => p.DataSets)
                        .Key("PnID")
                        .As<PnIdDataSetInfo>(null)
                        .NavigateTo(p => p.LineGroups)
                        .WithProperties(p => p.Properties)
                        .FindEntriesAsync(annotations.NextPageLink, annotations);
                });

                items = result.Result;
                list.AddRange(items);
            }
            var i = new GetPipeLineGroupsResponse() { PipeLineGroups = list };
            return i;
        }
    }
}
