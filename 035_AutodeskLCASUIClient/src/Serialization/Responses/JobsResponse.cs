using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// List of Jobs.
    /// </summary>
    [DataContract]
    public class JobsResponse
    {
        /// <summary>
        /// Information on streaming the response.
        /// </summary>
        [DataMember, JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        /// <summary>
        /// The list of jobs.
        /// </summary>
        [DataMember, JsonProperty("results")]
        public List<JobResponse> Results { get; set; }
    }
}
