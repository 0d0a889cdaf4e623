// Stand-in for the viewer core library: one object's change between two versions of a model: its outside id, its
// ids in the viewer's data of the current and previous version, and its changed properties by category and name.
using System.Collections.Generic;

namespace LightboxCore.Model
{
    public class ChangeInfo
    {
        public string ExternalId { get; set; }
        public ChangeTypeEnum ChangeType { get; set; }
        public long? OtgId { get; set; }
        public ulong? CurrLmvId { get; set; }
        public ulong? PrevLmvId { get; set; }
        public Dictionary<string, PropertyOldNewMap> PropertiesChanges { get; set; } = new Dictionary<string, PropertyOldNewMap>();

        /// <summary>The key of a property's change: its category and name.</summary>
        public static string GetPropertyChangesKey(string category, string name) => category + "/" + name;

        public class PropertyOldNewMap
        {
            public string oldValue;
            public string newValue;
        }
    }
}
