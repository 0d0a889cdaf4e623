// Stand-in for the steel modelling library: a filer that keeps its named values in memory.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    /// <summary>
    /// Reading a name that was never written gives null, and writing a name again replaces its
    /// value.
    /// </summary>
    [Serializable]
    public class Filer : IFiler
    {
        private readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
        private int m_version;

        public object ReadItem(string itemName) => m_items.TryGetValue(itemName, out var value) ? value : null;
        public void WriteItem(object value, string itemName) => m_items[itemName] = value;
        public Dictionary<string, object> GetItems() => m_items;
        public int ReadVersion() => m_version;
        public void WriteVersion(int version) => m_version = version;
        public int Length() => m_items.Count;
        public void Dispose() { }
    }
}
