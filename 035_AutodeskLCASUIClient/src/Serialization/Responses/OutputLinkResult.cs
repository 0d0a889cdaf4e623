/*
 * Holds the single string read from the JSON key "result" of an output link reply.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    [DataContract]
    public class OutputLinkResult
    {
        public OutputLinkResult()
        {

        }
        [DataMember, JsonProperty("result")]
        public string Result { get; set; }
    }
}
