// Stand-in for the coordination-model change library: a document's coordination state as the changes page reads it.
using Newtonsoft.Json;

namespace Autodesk.LightboxDB
{
    public class JSRevitDocState
    {
        [JsonProperty(PropertyName = "cloudmodelreferencesnumber")]
        public int CloudModelReferencesNumber { get; set; }

        [JsonProperty(PropertyName = "currentcloudmodel")]
        public string CurrentCloudModel { get; set; }

        [JsonProperty(PropertyName = "currentcloudmodelview")]
        public string CurrentCloudModelView { get; set; }

        [JsonProperty(PropertyName = "currentcloudmodelversion")]
        public int CurrentCloudModelVersion { get; set; }

        [JsonProperty(PropertyName = "currentcloudmodelhasassociations")]
        public bool CurrentCloudModelHasAssociations { get; set; }
    }
}
