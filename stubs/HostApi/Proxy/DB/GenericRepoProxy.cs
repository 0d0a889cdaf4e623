// Stand-in for the host's API: the host-side store of named strings, read one pair at a time in name order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.Proxy.DB
{
    public class GenericRepoProxy : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> m_pairs;
        private int m_position = -1;
        private bool m_disposed;

        public GenericRepoProxy(IDictionary<string, string> values)
        {
            m_pairs = values.OrderBy(pair => pair.Key, StringComparer.Ordinal).ToList();
        }

        public bool IsValidObject => !m_disposed;

        public string GetKey() => m_pairs[m_position].Key;

        public string GetValue() => m_pairs[m_position].Value;

        public bool MoveNext() => ++m_position < m_pairs.Count;

        public void Reset() => m_position = -1;

        public void Dispose() => m_disposed = true;
    }
}
