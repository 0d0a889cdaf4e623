// Stand-in for the maker's desktop analytics SDK: the facet naming the component a record is about, with its attributes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ADPDesktopSDK.Facets
{
    public class Component : Facet
    {
        public string ComponentName { get; set; }
        public string ComponentType { get; set; }
        public IDictionary<string, string> ComponentAttributes { get; } = new SortedDictionary<string, string>();

        public void SetComponentAttribute(string key, string value) => ComponentAttributes[key] = value;

        public override string ToString() =>
            $"{ComponentType} {ComponentName}" + string.Concat(ComponentAttributes.Select(pair => $";{pair.Key}={pair.Value}"));
    }
}
