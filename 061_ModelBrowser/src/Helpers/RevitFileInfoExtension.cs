/*
 * Extends RevitFileInfo with project and folder ids, read from the JSON keys projectId and
 * folderId.
 */
using Newtonsoft.Json;

namespace ModelBrowser.Helpers
{
    public class RevitFileInfoExtension : RevitFileInfo
    {
        [JsonProperty("projectId")]
        public string ProjectId { get; set; }


        [JsonProperty("folderId")]
        public string FolderId { get; set; }  
    }

}
