// Stand-in for the viewer core library: one derivative of a manifest, e.g. its svf output, and the items it holds.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LightboxCore.Derivatives
{
    public class Derivative
    {
        public string OutputType { get; set; }

        [JsonConverter(typeof(DerivativeItemListConverter))]
        public List<DerivativeItem> Children { get; set; }
    }
}
