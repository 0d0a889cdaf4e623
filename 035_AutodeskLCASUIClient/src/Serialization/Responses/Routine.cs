using Newtonsoft.Json;
using Autodesk.LCASUIClient.Serialization.Requests;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Routine description from the service. The RoutineInfromation property spelling must stay,
    /// because renaming it changes its DataContract member name.
    /// </summary>
    [DataContract]
    public class Routine
    {
        public Routine()
        {
            Name = string.Empty;
            // Starts with an empty SoftwareInformation so the Required member is never null.
            RoutineInfromation = new SoftwareInformation();
        }
        /// <summary>
        /// RoutineIdentifier generated internally.
        /// </summary>
        [DataMember, JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Name to set as routine identifier.
        /// </summary>
        [DataMember, Required, JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Current routine status.
        /// </summary>
        [DataMember, JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Information of the routine.
        /// </summary>
        [DataMember, Required, JsonProperty("routineInformation")]
        public SoftwareInformation RoutineInfromation { get; set; }
        /// <summary>
        /// Input schemas that the service must receive to run a job properly.
        /// </summary>
        [DataMember, JsonProperty("inputSchemas")]
        public object InputSchemas { get; set; }
        /// <summary>
        /// Output schemas that the service must send after the job has completed.
        /// </summary>
        [DataMember, JsonProperty("outputSchemas")]
        public object OutputSchemas { get; set; }
        /// <summary>
        /// UI schema
        /// </summary>
        [JsonProperty("uiSchema")]
        public object UiSchema { get; set; }
        /// <summary>
        /// UI Data
        /// </summary>
        [JsonProperty("uiData")]
        public object UiData { get; set; }
    }
}
