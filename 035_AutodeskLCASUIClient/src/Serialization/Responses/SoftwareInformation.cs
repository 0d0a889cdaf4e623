using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    [DataContract]
    public class SoftwareInformation
    {
        /// <summary>
        /// Every Required string starts empty, not null. Description, DocumentationLink, Contact
        /// and Licence are optional and may stay null.
        /// </summary>
        public SoftwareInformation()
        {
            Name = string.Empty;
            ServiceAddress = string.Empty;
            ServicePath = string.Empty;
            Provider = string.Empty;
            Version = string.Empty;
        }
        /// <summary>
        /// Name of the software.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Description of the software.
        /// </summary>
        [DataMember]
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Documentation of the software.
        /// </summary>
        [DataMember]
        [JsonProperty("documentationLink")]
        public string DocumentationLink { get; set; }
        /// <summary>
        /// The service address of this software in format of ProtocolScheme://Host
        /// </summary>
        [DataMember, Required]
        [JsonProperty("serviceAddress")]
        public string ServiceAddress { get; set; }
        /// <summary>
        /// Service absolute path to communicate.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("servicePath")]
        public string ServicePath { get; set; }
        /// <summary>
        /// Provider name of the software.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("provider")]
        public string Provider { get; set; }
        /// <summary>
        /// Contact name of the software.
        /// </summary>
        [DataMember]
        [JsonProperty("contact")]
        public string Contact { get; set; }
        /// <summary>
        /// Licence information of the software.
        /// </summary>
        [DataMember]
        [JsonProperty("licence")]
        public string Licence { get; set; }
        /// <summary>
        /// Version of the software.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
