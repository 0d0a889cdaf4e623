// Stand-in for the JSON:API serializer library: a JSON:API document, its primary data and the resources it includes.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonApiSerializer.JsonApi
{
    public class DocumentRoot<TData>
    {
        [JsonProperty("data")]
        public TData Data { get; set; }

        [JsonProperty("included")]
        public List<JObject> Included { get; set; }
    }
}
