using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// An Analysis Engine job object.
    /// </summary>
    [DataContract]
    public class Job
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Job"/> class.
        /// </summary>
        public Job()
        {
            // Set default strings
            this.Routine = string.Empty;
        }

        /// <summary>
        /// Gets or sets the job ID.
        /// </summary>
        [DataMember]
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the job status.
        /// </summary>
        /// <remarks>
        /// Possible values: 'pending', 'inprogress', 'success', 'failed', 'cancelled'.
        /// </remarks>
        [DataMember]
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the routine ID.
        /// </summary>
        [DataMember]
        [Required]
        [JsonProperty("routine")]
        public string Routine { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        [DataMember]
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Gets or sets the update date.
        /// </summary>
        [DataMember]
        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Gets or sets the routine inputs.
        /// </summary>
        [DataMember]
        [JsonProperty("input")]
        public InputOutput Input { get; set; }

        /// <summary>
        /// Gets or sets the routine outputs.
        /// </summary>
        [DataMember]
        [JsonProperty("output")]
        public InputOutput Output { get; set; }
    }
}
