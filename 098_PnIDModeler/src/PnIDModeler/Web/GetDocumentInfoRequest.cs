/*
 * Looks up one document of a project through the OData client and returns the entry in a
 * GetDocumentInfoResponse. The project is addressed by its key, then the document by its cloud
 * main id under the project's Documents navigation.
 */
namespace PnIDModeler.Web
{
    using System.Threading.Tasks;
    using System.Net.Http;

    using Autodesk.ProcessPower.P360;
    using Autodesk.ProcessPower.P360.Data;

    public class GetDocumentInfoRequest : P360Request
    {
        public GetDocumentInfoRequest(string region, string prjId, string cloudMainId)
        {
            this.Region = region;
            this.ProjectId = prjId;
            this.DocCloudMainId = cloudMainId;
        }

        public string Region
        {
            get;
            set;
        }

        public string DocCloudMainId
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
            // The async query runs on a thread-pool task and Result blocks until it ends, so the
            // caller gets a synchronous answer.
            var prjDoc =
                Task.Run(() => P360SimpleODataClient.
                    CreateClient(Region).For<ProjectInfo>("Projects").Key(ProjectId).NavigateTo<Document>(p => p.Documents).
                    Key(DocCloudMainId).FindEntryAsync()).Result;

            return new GetDocumentInfoResponse() { DocumentInfo = prjDoc };
        }
    }

    public class GetDocumentInfoResponse : P360Response
    {
        public GetDocumentInfoResponse()
        {
        }

        public Document DocumentInfo { get; internal set; }
    }

}
