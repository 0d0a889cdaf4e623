using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Autodesk.LCASUIClient.Serialization.Responses
{
    /// <summary>
    /// Typed parameter. Value holds any JSON value, so read it according to Type.
    /// </summary>
    [DataContract]
    public class Parameter
    {
        public Parameter()
        {
            Type = string.Empty;
            Name = string.Empty;
            // Value starts as a plain object rather than null so the Required member always has a
            // value.
            Value = new object();
        }
        /// <summary>
        /// The parameter type can be DWGFile, RFAFile, BoolValue, StrValue, IntValue, DoubleValue.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// The name of the parameter.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// the value of the parameter.
        /// </summary>
        [DataMember, Required]
        [JsonProperty("value")]
        public object Value { get; set; }
    }
}
