using Autodesk.Revit;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Specialized;
using System.Net.Http.Headers;
using PnIDModeler.Web;

namespace PnIDModeler
{
    /// <summary>
    /// Oauth2 authentication response
    /// </summary>
    public class Oauth2AuthResponse
    {
        public string token_type { set; get; }
        public int expires_in { set; get; }
        public string access_token { set; get; }
    }

    public static class AdWebServices
    {
        /// <summary>
        /// Header name that carries the project region on every request; an empty region defaults
        /// to US.
        /// </summary>
        public static string x_ads_region = "x-ads-region";
        public static string US = "US";
        public static string EMUA = "EMEA";

        static string _AccessToken = string.Empty;

        /// <summary>
        /// Each call creates a new client and fetches a fresh access token, so the bearer header
        /// holds the token current at creation time.
        /// </summary>
        public static HttpClient CreateSignedClient(string region, string url, string accepts = null)
        {
            HttpClient client = new HttpClient();
            string accessToken = GetAccessToken(true);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

            if (!string.IsNullOrEmpty(accepts))
            {
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue(accepts));
            }

            //Add region support
            if (client.DefaultRequestHeaders.TryGetValues(x_ads_region, out _))
            {
                client.DefaultRequestHeaders.Remove(x_ads_region);
            }
            client.DefaultRequestHeaders.Add(x_ads_region, string.IsNullOrEmpty(region) ? US : region);

            return client;        
        }

        /// <summary>
        /// Returns "Bearer &lt;token&gt;" or an empty string if fetching the token throws; the url
        /// and form arguments are not used.
        /// </summary>
        public static string CreateSignature(string url, NameValueCollection form = null)
        {
            //Oauth2     
            string signture = string.Empty;
            try
            {
                string _Token = GetAccessToken(true);
                signture = string.Format("Bearer {0}", _Token);
            }
            catch
            {
            }
            return signture;
        }

        //
        // Get authentication server prod or staging server
        //
        public static Server AuthenticationServer
        {
            get
            {
                AdWebServicesBase adWebServiceBase = AdWebServicesBase.GetInstance();
                if (!adWebServiceBase.IsUsingStagingServer())
                {
                    return Server.ProductionServer;
                }

                return Server.StagingServer;
            }
        }

        /// <summary>
        /// Oauth 2.0 3-legged access token.
        /// </summary>
        /// <param name="bRefresh">Fetch the token from the token server again.</param>
        /// <returns></returns>
        public static string GetAccessToken(bool bRefresh)
        {
            if (bRefresh || string.IsNullOrEmpty(_AccessToken))
            {
                _AccessToken = AdWebServicesBase.GetInstance().GetOAuth2AccessToken();
            }

            return _AccessToken;
        }

        /// <summary>
        /// Dev Rest APIs
        /// </summary>
        /// <param name="region">Project location region.</param>
        /// <returns></returns>
        public static GetProjectsListRequest CreateGetProjectsListRequest(string region)
        {
            return new GetProjectsListRequest(region);
        }
        public static GetProjectInfoRequest CreateGetProjectInfoRequest(string region, string prjId)
        {
            return new GetProjectInfoRequest(region, prjId);
        }

        /// <summary>
        /// Retrieve document info given by cloud main Id.
        /// </summary>
        /// <param name="region">Project location region.</param>
        /// <param name="prjId">Project Id with the prefix(a., b.).</param>
        /// <param name="cloudMainId">The document item URN.</param>
        /// <returns></returns>
        public static GetDocumentInfoRequest CreateGetDocumentInfoRequest(string region, string prjId, string cloudMainId)
        {
            return new GetDocumentInfoRequest(region, prjId, cloudMainId);
        }
        public static GetDrawingsListRequest CreateGetDrawingsListRequest(string region, string prjId, string prjNamespace)
        {
            return new GetDrawingsListRequest(region, prjId, prjNamespace);
        }
        public static GetTablesListRequest CreateGetTablesListRequest(string region, string prjId)
        {
            return new GetTablesListRequest(region, prjId);
        }
        public static GetPipeLineGroupsRequest CreateGetPipeLineGroupsRequest(string region, string prjId, string drawingId)
        {
            return new GetPipeLineGroupsRequest(region, prjId, drawingId);
        }
        public static GetExpandedPipeLineGroupRequest CreateGetExpandedPipeLineGroupRequest(string region, string prjId, string drawingId, string lineGroupId)
        {
            return new GetExpandedPipeLineGroupRequest(region, prjId, drawingId, lineGroupId);
        }
        public static GetServicesListRequest CreateGetServicesListRequest(string region, string prjId)
        {
            return new GetServicesListRequest(region, prjId);
        }

        /// <summary>
        /// Check or update project item by item type and item Name.
        /// </summary>
        /// <param name="region">Project location region.</param>
        /// <param name="prjId">Project Id with the prefix(a., b.).</param>
        /// <param name="itemType">Item type request for checking. "Document" or "Table"</param>
        /// <param name="itemName">Item name request for checking.</param>
        /// <returns></returns>
        public static GetProjectItemInfoRequest CreateGetProjectItemInfoRequest(string region, string prjId, string itemType, string itemName)
        {
            return new GetProjectItemInfoRequest(region, prjId, itemType, itemName);
        }


        /// <summary>
        /// Post sync payload back.
        /// </summary>
        /// <param name="region">Project location region.</param>
        /// <param name="projectId">Project Id with the prefix(a., b.).</param>
        /// <param name="syncInfo">Sync payload object.</param>
        /// <returns></returns>
        public static CheckOutProjectItemsRequest CreateCheckOutProjectItemsRequest(string region, string projectId, Autodesk.ProcessPower.P360.Data.SyncMetadata syncInfo)
        {
            return new CheckOutProjectItemsRequest()
            {
                Region = region,
                ProjectId = projectId,
                SyncInfo = syncInfo
            };
        }
    }
}
