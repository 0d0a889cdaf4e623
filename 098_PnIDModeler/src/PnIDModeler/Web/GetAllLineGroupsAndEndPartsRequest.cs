/*
 * Fetches, for one project, the part ids of line groups in the 'PnID' data set from the data API.
 * The JSON text is returned unparsed in a GetAllLineGroupsAndEndPartsResponse.
 */
namespace PnIDModeler.Web
{
    using System.Net.Http;

    using Autodesk.ProcessPower.P360;
    using Simple.OData.Client;
    using Autodesk.ProcessPower.P360.Data;

    using System.Net.Http.Headers;
    using Autodesk.Http;
    using Autodesk.Storage.Client;
    using Newtonsoft.Json;

   
    using Autodesk.Plant.Common;
    using Autodesk.Plant.Projects.Client;

    public class GetAllLineGroupsAndEndPartsRequest : P360Request
    {
        private string m_projectId;

        public GetAllLineGroupsAndEndPartsRequest(string region, string prjId)
        {
            this.Region = region;
            this.m_projectId = prjId;
        }

        public string Region { get; set; }

        public string ProjectId
        {
            get { return m_projectId; }
            set { m_projectId = value; }
        }

        public override P360Response GetResponseImpl()
        {
            string jsonData = "";
          
            // The project id is quoted inside the query, e.g. "p1" gives
            // "PartIdsOfPnIDLineGroups?projectId='p1'&dataSetId='PnID'", and the data set is
            // fixed.
            string requestUri = string.Format("{0}/PartIdsOfPnIDLineGroups?projectId='{1}'&dataSetId='PnID'",
                ProjectsService.Instance.P360DataAPIRoot, ProjectId);

            using (HttpClient client = AdWebServices.CreateSignedClient(Region, requestUri)) {

                var response = client.GetAsync(requestUri).Result;
                EnsureSuccess(response);

                // The body is read as text and not deserialized, leaving parsing to whoever reads
                // JsonResult.
                jsonData = response.Content.ReadAsStringAsync().Result;
            }

            return new GetAllLineGroupsAndEndPartsResponse() { JsonResult = jsonData };
        }
    }

    public class GetAllLineGroupsAndEndPartsResponse : P360Response
    {
        /// <summary>
        /// Only code in this assembly, such as the request above, can set this value.
        /// </summary>
        public string JsonResult { get; internal set; }
    }
}
