using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Job object inputs or ouputs.
    /// </summary>
    [DataContract]
    public class InputOutput
    {
        /// <summary>
        /// Gets or sets the routine parameters.
        /// </summary>
        [DataMember]
        [JsonProperty("parameters")]
        public List<Parameter> Parameters { get; set; }
    }
}
