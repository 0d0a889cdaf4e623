// Stand-in for the cloud model service client: the status and headers of a response.
using System.Collections.Generic;
using System.Net;

namespace Autodesk.C4R.Model.Client.DataContracts
{
    public class ModelResponse
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode < 300;
        /// <summary>The server's error code and text, when it sent one.</summary>
        public string Code { get; set; }
        public string Message { get; set; }
        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }
}
