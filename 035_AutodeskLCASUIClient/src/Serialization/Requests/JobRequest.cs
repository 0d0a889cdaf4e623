using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Requests
{
    /// <summary>
    /// Full job shape. Unlike JobResponse, CreatedAt and UpdatedAt are DateTime here rather than
    /// long.
    /// </summary>
    [DataContract]
    public class JobRequest
    {
        public JobRequest()
        {
            Routine = string.Empty;
        }

        /// <summary>
        /// The generated job identifier.
        /// </summary>
        [JsonProperty("id"), DataMember]
        public string Id { get; set; }
        /// <summary>
        /// the job status.
        /// </summary>
        [DataMember, JsonProperty("status")]
        public string Status { get; set; }
        /// <summary>
        /// The routine id.
        /// </summary>
        [DataMember, Required, JsonProperty("routine")]
        public string Routine { get; set; }

        /// <summary>
        /// When the job is queued.
        /// </summary>
        [DataMember, JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// When the job is last updated.
        /// </summary>
        [DataMember, JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// The main input of the job.
        /// </summary>
        [DataMember, JsonProperty("input")]
        public object Input { get; set; }

        /// <summary>
        /// The output of the job.
        /// </summary>
        [DataMember, JsonProperty("output")]
        public object Output { get; set; }
    }
    /// <summary>
    /// Minimal job request carrying only the routine id and its input.
    /// </summary>
    [DataContract]
    public class JobRequest2
    {
        public JobRequest2()
        {
            Routine = string.Empty;
        }
        /// <summary>
        /// The routine id.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("routine")]
        public string Routine { get; set; }

        /// <summary>
        /// Input is an untyped object, so any payload such as LoadCasesInput serializes as is.
        /// </summary>
        [DataMember]
        [JsonProperty("input")]
        public object Input { get; set; }
    }
}
