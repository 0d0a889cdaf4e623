/*
 * Posts one project's sync metadata as JSON to the check-out endpoint and wraps the reply in a
 * CheckOutProjectItemsResponse. How the reply is read depends on the service's API version.
 * Version 1 copies the response body into a temporary file. Any other version deserializes the
 * body into a CheckOutProjectItemsInfo. Region, ProjectId and SyncInfo must be set before
 * GetResponseImpl runs.
 */
namespace PnIDModeler.Web
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using System.Net.Http;
    using Simple.OData.Client;
    using Autodesk.ProcessPower.P360.Data;

    using System.Net.Http.Headers;
    using Autodesk.Http;
    using Autodesk.Storage.Client;
  

    using Autodesk.Plant.Common;
    using Autodesk.Plant.Projects.Client;

    using Autodesk.ProcessPower.P360;
    using Newtonsoft.Json;

    public class CheckOutProjectItemsRequest : P360Request
    {
        private string api = "CheckOutProjectItems";

        public string Region { get; set; }
        public string ProjectId { get; set; }
        public SyncMetadata SyncInfo { get; set; }

        public override P360Response GetResponseImpl()
        {
            // The path is the api name followed by the project id, e.g. ProjectId "abc" gives
            // "CheckOutProjectItems/abc", with no query options.
            string requestUri = P360SimpleODataClient.MakeRequestUri
                (string.Format("{0}/{1}", api, ProjectId),null);

            P360Response ret = null;
            using (HttpClient client = AdWebServices.CreateSignedClient (Region, requestUri))
            {
                // SyncInfo is serialized as it stands; a null SyncInfo becomes the JSON literal
                // null.
                var syncInfo = Newtonsoft.Json.JsonConvert.SerializeObject(SyncInfo);
                StringContent content = new StringContent(syncInfo, System.Text.Encoding.UTF8, "application/json");

                var response = client.PostAsync(requestUri, content).Result;
                EnsureSuccess(response);

                if ( ProjectsService.Instance.P360APIVersion == 1 ) {
                    var readTask = response.Content.ReadAsStreamAsync();
                    Stream stream = readTask.Result;

                    // The temporary file is handed to the response, whose Dispose deletes it, so
                    // callers must dispose the response once they have read the file.
                    var tmpfile = System.IO.Path.GetTempFileName();
                    using ( var fileStream = new FileStream(tmpfile, FileMode.Create) ) {
                        stream.CopyTo(fileStream);
                    }

                    ret = new CheckOutProjectItemsResponse(tmpfile);
                } else {
                    string result = null;
                    // The read runs on a thread-pool task and Wait blocks until it finishes, so
                    // result is set before it is parsed below.
                    Task.Run(async () => {
                        result = await response.Content.ReadAsStringAsync();
                    }).Wait();

                    CheckOutProjectItemsInfo info = GetObjectFromString<CheckOutProjectItemsInfo>(result);
                    ret = new CheckOutProjectItemsResponse(info);
                }
            }
            
            return ret;
        }
    }
}
