// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ConstructionTypes.Filer, a filer of named values held in memory.
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public class Filer : IFiler
    {
        private Dictionary<string, object> m_items = new Dictionary<string, object>();
        private int m_version;

        public object ReadItem(string itemName) => m_items.TryGetValue(itemName, out var value) ? value : null;
        public void WriteItem(object value, string itemName) => m_items[itemName] = value;
        public Dictionary<string, object> GetItems() => m_items;
        public int ReadVersion() => m_version;
        public void WriteVersion(int version) => m_version = version;
        public int Length() => m_items.Count;
        public void Dispose() { }
    }

    public static class FilerExtensions
    {
        /// <summary>A filer of its own holding the same items and version.</summary>
        public static IFiler GetCopy(this IFiler filer)
        {
            var copy = new Filer();
            foreach (var item in filer.GetItems())
                copy.WriteItem(item.Value, item.Key);
            copy.WriteVersion(filer.ReadVersion());
            return copy;
        }
    }
}
