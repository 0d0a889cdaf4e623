/*
 * Serialized with camelCase names and nulls omitted. The three arrays are get-only and created
 * zeroed at fixed lengths of 16, 4 and 2, so callers fill elements rather than replacing arrays.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Autodesk.RevitExtractor.Data
{
    [JsonObject(
        NamingStrategyType = typeof(CamelCaseNamingStrategy),
        ItemNullValueHandling = NullValueHandling.Ignore
    )]
    public class ViewInfo
    {
        public string Guid { get; set; }
        public string Units { get; set; }

        public double[] Transform { get; } = new double[16];
        public double[] Viewbox { get; } = new double[4];
        public double[] Origin { get; } = new double[2];
    }
}
