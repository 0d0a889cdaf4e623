using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// The processing status of the analysis.
    /// </summary>
    [DataContract]
    public class JobInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobInformation"/> class.
        /// </summary>
        public JobInformation()
        {
            // Title and Detail are [Required] and start empty, so they stay "" when the response
            // omits them. Type and Messages remain null unless present.
            this.Title = string.Empty;
            this.Detail = string.Empty;
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [DataMember]
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        [DataMember]
        [Required]
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the detail.
        /// </summary>
        [DataMember]
        [Required]
        [JsonProperty("detail")]
        public string Detail { get; set; }

        /// <summary>
        /// Gets a list of messages.
        /// </summary>
        [DataMember]
        [JsonProperty("messages")]
        public List<Message> Messages { get; set; }
    }
}
