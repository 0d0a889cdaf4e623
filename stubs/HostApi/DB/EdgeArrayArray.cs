// Stand-in for the host's API: the edge loops of a face.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArrayArray : IEnumerable<EdgeArray>
    {
        private readonly List<EdgeArray> m_loops = new List<EdgeArray>();

        public int Size => m_loops.Count;
        public bool IsEmpty => m_loops.Count == 0;
        /// <summary>
        /// Reads only, unlike Revit's, whose indexer also sets a loop.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Loop")]
        public EdgeArray this[int index] => m_loops[index];
        public EdgeArray get_Item(int index) => m_loops[index];

        /// <summary>Stand-in plumbing.</summary>
        public void Append(EdgeArray loop) => m_loops.Add(loop);
        public IEnumerator<EdgeArray> GetEnumerator() => m_loops.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
