using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Response shape of a single service job. Both the DataContract serializer and Newtonsoft read
    /// it, so each member carries attributes for both.
    /// </summary>
    [DataContract]
    public class JobResponse
    {
        /// <summary>
        /// Routine starts empty, never null, because it is marked Required. Status, Input, Output,
        /// Error and Info stay null until the payload fills them.
        /// </summary>
        public JobResponse()
        {
            Routine = string.Empty;
        }

        /// <summary>
        /// The generated job identifier.
        /// </summary>
        [DataMember, JsonProperty("id")]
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
        public long CreatedAt { get; set; }

        /// <summary>
        /// When the job is last updated.
        /// </summary>
        [DataMember, JsonProperty("updatedAt")]
        public long UpdatedAt { get; set; }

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

        /// <summary>
        /// Indicates an error has occurred preventing the job to run. 
        /// </summary>
        [DataMember, JsonProperty("error")]
        public List<Error> Error { get; set; }

        /// <summary>
        /// List of meta information.
        /// </summary>
        [DataMember, JsonProperty("info")]
        public List<JobInformation> Info { get; set; }
    }
}
