/*
 * Serialized by Newtonsoft with camelCase names and null members omitted, so RevitNumberOfSaves is
 * left out of the JSON while it is unset.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Autodesk.RevitExtractor.Data
{
    [JsonObject(
        NamingStrategyType = typeof(CamelCaseNamingStrategy), 
        ItemNullValueHandling = NullValueHandling.Ignore
    )]
    public class SelfDocumentIdentity
    {
        public const string SectionName = "selfDocumentIdentity";

        public string DocumentId { get; set; }

        public string InstanceId { get; set; }

        public int? RevitNumberOfSaves { get; set; }
    }
}
