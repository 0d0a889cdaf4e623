/*
 * Newtonsoft.Json data classes for the JSON that the load combination web UI exchanges with the
 * host. JsonReturnData holds the action flags (generate, close, save, save combinations in Revit)
 * and a Data payload. That payload groups filter name and value pairs, control data sources and
 * configuration lists of load natures and combination usages, each given by id and name. Each
 * JsonProperty sets the exact JSON key for its property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.LCASUIClient
{
    public class JsonReturnData
    {
        [JsonProperty("isGenerateLC")]
        public bool IsGenerateLC { get; set; }

        [JsonProperty("isClose")]
        public bool IsClose { get; set; }

        [JsonProperty("isSave")]
        public bool IsSave { get; set; }

        [JsonProperty("saveLoadCombinationsInRevit")]
        public bool SaveLoadCombinationsInRevit { get; set; }

        /// <summary>
        /// Payload with the filter, data source and configuration values; it is separate from the
        /// action flags above.
        /// </summary>
        [JsonProperty("data")]
        public ClientUIReturnedData Data { get; set; }
    }

    public class ClientUIReturnedData
    {
        [JsonProperty("filterValues")]
        public List<JsonFilterValues> FilterValues { get; set; }

        [JsonProperty("dataSourceValues")]
        public List<ControlsDataSources> DataSourceValues { get; set; }

        [JsonProperty("configurationData")]
        public JsonConfigurationData ConfigurationData { get; set; }
    }

    public class JsonConfigurationData
    {
        /// <summary>
        /// The JSON key is "LoadCaseNatures", not the property name, and these configuration keys
        /// are PascalCase while the other keys in this file are camelCase.
        /// </summary>
        [JsonProperty("LoadCaseNatures")]
        public List<JsonLoadNature> LoadNatures { get; set; }

        [JsonProperty("LoadCombinationUsages")]
        public List<JsonLoadCombinationUsage> LoadCombinationUsages { get; set; }
    }

    public class JsonLoadNature
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class JsonLoadCombinationUsage
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class JsonFilterValues
    {
        [JsonProperty("filterName")]
        public string FilterName { get; set; }

        [JsonProperty("filterValue")]
        public string FilterValue { get; set; }
    }

    /// <summary>
    /// A standalone pair of region and code-combination filter strings that no other class here
    /// references.
    /// </summary>
    public class CountryAndStandardClass
    {
        [JsonProperty("myFilterRegion")]
        public string MyFilterRegion { get; set; }

        [JsonProperty("myFilterCodeCombinations")]
        public string MyFilterCodeCombinations { get; set; }
    }
}
