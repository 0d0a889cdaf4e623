using Newtonsoft.Json;
using Autodesk.LCASUIClient.Serialization.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// List of Routines.
    /// </summary>
    [DataContract]
    public class RoutinesResponse
    {
        /// <summary>
        /// Information on streaming the response.
        /// </summary>
        [DataMember, JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        /// <summary>
        /// The list of routines.
        /// </summary>
        [DataMember, JsonProperty("results")]
        public List<Routine> Results { get; set; }
    }
}
