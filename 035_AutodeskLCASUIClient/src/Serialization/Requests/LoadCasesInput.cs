/*
 * Defines the JSON body that pairs a list of load cases with a design code, written as
 * {"loadCase": [...], "designCodeId": {"designCodeName": ...}}.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Autodesk.LCASUIClient.Serialization.Requests
{
    [DataContract]
    public class LoadCasesInput
    {
        /// <summary>
        /// The JSON key is the singular "loadCase" even though it holds the whole list.
        /// </summary>
        [DataMember]
        [JsonProperty("loadCase")]
        public List<JsonLoadCase> LoadCases { get; set; }


        /// <summary>
        /// The design code json.
        /// </summary>
        [DataMember]
        [JsonProperty("designCodeId")]
        public DesignCode DesignCodeId { get; set; }
    }

    /// <summary>
    /// The design code is sent as a nested object, not as a bare string.
    /// </summary>
    public class DesignCode
    {

        /// <summary>
        /// The design code name.
        /// </summary>
        [DataMember]
        [JsonProperty("designCodeName")]
        public string Name { get; set; } 
    }
}
