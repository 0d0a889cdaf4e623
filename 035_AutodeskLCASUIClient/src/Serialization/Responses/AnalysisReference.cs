using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// The analysis reference.
    /// </summary>
    [DataContract]
    public class AnalysisReference
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalysisReference"/> class.
        /// </summary>
        public AnalysisReference()
        {
            // Set default strings
            this.ContentType = string.Empty;
            // ContentType and Url are [Required], so both start as empty strings rather than null.
            // Name is not defaulted. ContentType is read and written under the JSON key "id", so
            // renaming the property leaves the wire name unchanged.
            this.Url = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of the underlying analysis result data.
        /// </summary>
        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a URI that identifies the content type of the underlying analysis result data.
        /// </summary>
        [DataMember]
        [Required]
        [JsonProperty("id")]
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the URL where the underlying analysis result data can be downloaded.
        /// </summary>
        /// <remarks>
        /// The URL is valid after returning from this API, however subsequent calls to this API may yield a new URL.  
        /// </remarks>
        [DataMember]
        [Required]
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
