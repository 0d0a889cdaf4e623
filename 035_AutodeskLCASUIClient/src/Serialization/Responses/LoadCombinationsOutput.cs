using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// The job output for generated combinations: a storage location plus a signed URL to fetch it
    /// from.
    /// </summary>
    public class LoadCombinationsOutput
    {
        /// <summary>
        /// The location of the generated output by the routine.
        /// </summary>
        [DataMember, JsonProperty("location")]
        public string Location { get; set; }
        /// <summary>
        /// Information containing Url of the onput.
        /// </summary>
        [DataMember, JsonProperty("signedUrl")]
        public string SignedUrl { get; set; }
    }
}
