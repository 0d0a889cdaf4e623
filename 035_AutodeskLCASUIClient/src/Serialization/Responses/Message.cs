using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Service message. Type and Title start empty so callers can compare them without null checks.
    /// </summary>
    [DataContract]
    public class Message
    {
        /// <summary>
        /// Field and Detail stay null when the payload omits them.
        /// </summary>
        public Message()
        {
            Type = string.Empty;
            Title = string.Empty;
        }
        /// <summary>
        /// The error type of the message.
        /// JOB_ERROR and INFO are types emitted by this api.
        /// BAD_REQUEST and INTERNAL_ERROR types are emitted by the framework.
        /// </summary>
        [DataMember, JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// Specified when the error is caused by the user's input.
        /// </summary>
        [DataMember, JsonProperty("field")]
        public string Field { get; set; }
        /// <summary>
        /// The title of the error.
        /// </summary>
        [DataMember, JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// The description of the error.
        /// </summary>
        [DataMember, JsonProperty("detail")]
        public string Detail { get; set; }
    }
}
