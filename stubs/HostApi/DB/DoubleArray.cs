// Stand-in for the host's API: an array of numbers.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Read-only, unlike Revit's DoubleArray, whose Append and indexer change it.
    /// </summary>
    public class DoubleArray : IEnumerable<double>
    {
        private readonly List<double> m_values;

        /// <summary>Stand-in plumbing.</summary>
        public DoubleArray(IEnumerable<double> values)
        {
            m_values = new List<double>(values);
        }

        public int Size => m_values.Count;
        [System.Runtime.CompilerServices.IndexerName("Value")]
        public double this[int index] => m_values[index];
        public double get_Item(int index) => m_values[index];
        public IEnumerator<double> GetEnumerator() => m_values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
