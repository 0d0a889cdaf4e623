using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Storage link for an input or output file. Params carries the HTTP parameters the upload must
    /// send along with Url.
    /// </summary>
    [DataContract]
    public class StorageResponse
    {
        /// <summary>
        /// Size is an int of bytes, so files above int.MaxValue do not fit. Sha1 is the hex digest
        /// used to check the file.
        /// </summary>
        public StorageResponse()
        {

        }

        /// <summary>
        /// The status of the request.
        /// </summary>
        [DataMember, JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// The URL of the LCAS input/output file.
        /// </summary>
        [DataMember, JsonProperty("url")]
        public string Url { get; set; }
        /// <summary>
        /// List of HTTP parameters to pass while uploading the file.
        /// </summary>
        [DataMember, JsonProperty("params")]
        public object Params { get; set; }

        /// <summary>
        /// File size in bytes .
        /// </summary>
        [DataMember, JsonProperty("size")]
        public int Size { get; set; }
        /// <summary>
        /// SHA-1 encoded in HEX format.
        /// </summary>
        [DataMember, JsonProperty("sha1")]
        public string Sha1 { get; set; }
    }
}
