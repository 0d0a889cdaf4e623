using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// The error.
    /// </summary>
    [DataContract]
    public class Error
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Error"/> class.
        /// </summary>
        public Error()
        {
            // Title and Detail are [Required] and start empty, so they keep "" when the JSON omits
            // them. Type and Errors stay null unless the JSON supplies them.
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
        /// Gets or sets the errors.
        /// </summary>
        [DataMember]
        [JsonProperty("errors")]
        public List<Message> Errors { get; set; }
    }
}
