/*
 * Describes one load combination read from JSON: its identifying strings, usage tags and a list of
 * factored load cases.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    [DataContract]
    public class LoadCombinationJson
    {
        /// <summary>
        /// Each load case is referenced by its numeric id together with a factor, not embedded in
        /// full.
        /// </summary>
        [DataMember]
        [JsonProperty("loadCases")]
        public List<LoadCaseOutput> LoadCases { get; set; }

        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }

        [DataMember]
        [JsonProperty("number")]
        public string Number { get; set; }

        [DataMember]
        [JsonProperty("subtype")]
        public string Subtype { get; set; }

        [DataMember]
        [JsonProperty("type")]
        public string Type { get; set; }

        [DataMember] [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// A single combination can carry several usage tags.
        /// </summary>
        [DataMember]
        [JsonProperty("usage")]
        public List<string> Usage { get; set; }
    }

    /// <summary>
    /// Factor is a decimal, so a value such as 1.2 is kept exactly rather than rounded as a binary
    /// floating-point number would be.
    /// </summary>
    public class LoadCaseOutput
    {
        /// <summary>
        /// Factor related to the load case.
        /// </summary>
        [DataMember]
        [JsonProperty("factor")]
        public decimal Factor { get; set; }

        /// <summary>
        /// Database id for the loadcase.
        /// </summary>
        [DataMember]
        [JsonProperty("loadCase")]
        public long LoadCaseId { get; set; }
    }
}
