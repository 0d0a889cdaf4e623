using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Paging block. The next page starts at Offset + Limit, for example 0 + 50 gives 50, until
    /// TotalResults is reached.
    /// </summary>
    [DataContract]
    public class Pagination
    {
        /// <summary>
        /// Number of returned results in this response.
        /// </summary>
        [DataMember, JsonProperty("limit")]
        public long Limit { get; set; }

        /// <summary>
        /// The zero-based offset of the first returned result as specified in the following request by the offset query parameter.
        /// </summary>
        [DataMember, JsonProperty("offset")]
        public long Offset { get; set; }

        /// <summary>
        /// The total number of results that can be returned in another response by requesting offset + limit (see above).
        /// </summary>
        [DataMember, JsonProperty("totalResults")]
        public long TotalResults { get; set; }

        /// <summary>
        /// The next URL to get the next streaming records.
        /// </summary>
        [DataMember, JsonProperty("nextUrl")]
        public string NextUrl { get; set; }
        /// <summary>
        /// The previous URL to get the previous streaming records.
        /// </summary>
        [DataMember, JsonProperty("previousUrl")]
        public string PreviousUrl { get; set; }
    }
}
