// Stand-in for the cloud model service client: what every answer of the model service carries, its status and,
// on a failure, the service's error code and text.
using System.Net;
using Autodesk.Http;

namespace Autodesk.C4R.Model.Client
{
    public class ModelRestResponse : RestResponse
    {
        /// <summary>The server's error code and text, when it sent one.</summary>
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
