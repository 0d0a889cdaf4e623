using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnifiedParameters.Interop
{
    /// <summary>
    /// One parameter that the page picked to add to the project, as the page hands it over: its
    /// type id, its schema and the schemas it depends on, the categories it is bound to, its group,
    /// and whether it is an instance and a hidden parameter.
    /// </summary>
    public class ParameterClosure
    {
        [JsonProperty("typeId")] public string TypeId { get; set; }
        [JsonProperty("schema")] public string Schema { get; set; }
        [JsonProperty("dependencies")] public IDictionary<string, string> Dependencies { get; set; } = new Dictionary<string, string>();
        [JsonProperty("categoryBindings")] public IList<string> CategoryBindings { get; set; } = new List<string>();
        [JsonProperty("groupId")] public string GroupId { get; set; }
        [JsonProperty("isInstance")] public bool IsInstance { get; set; }
        [JsonProperty("isHidden")] public bool IsHidden { get; set; }
    }
}
