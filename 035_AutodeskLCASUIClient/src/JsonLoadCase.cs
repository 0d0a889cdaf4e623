using Newtonsoft.Json;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// Class to deserialize the input objects of CefControls
    /// </summary>
    public class ControlsDataSources
    {
        /// <summary>
        /// The id element in the cef control data
        /// </summary>
        [JsonProperty("controlId")]
        public string ControlId { get; set; }

        /// <summary>
        /// The data set object in the cef control data
        /// </summary>
        [JsonProperty("dataSet")]
        public object[] DataSet { get; set; }
    }

    /// <summary>
    /// Load combination json class
    /// </summary>
    public class JsonLoadCaseForGenerateLCs : JsonLoadCase
    {
        /// <summary>
        /// Usage for load combinations
        /// </summary>
        [JsonProperty("useforLC")]
        public string UseforLC { get; set; }

    }

    /// <summary>
    /// Load case json class
    /// </summary>
    public class JsonLoadCase
    {
        /// <summary>
        /// Load case Id
        /// </summary>
        [JsonProperty("_id")]
        public string Id { get; set; }
        /// <summary>
        /// Load case name
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Load case number
        /// </summary>
        [JsonProperty("number")]
        public string Number { get; set; }
        /// <summary>
        /// Load case nature
        /// </summary>
        [JsonProperty("nature")]
        public string Nature { get; set; }
        /// <summary>
        /// Load case sub nature
        /// </summary>
        [JsonProperty("subNature")]
        public string SubNature { get; set; }
    }
}
