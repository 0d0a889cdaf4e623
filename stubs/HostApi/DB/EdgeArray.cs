// Stand-in for the host's API: the edges of one loop of a face, or of a solid.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class EdgeArray : IEnumerable<Edge>
    {
        private readonly List<Edge> m_edges = new List<Edge>();

        public int Size => m_edges.Count;
        public bool IsEmpty => m_edges.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("Edge")]
        public Edge this[int index] => m_edges[index];
        public Edge get_Item(int index) => m_edges[index];

        /// <summary>Stand-in plumbing.</summary>
        public void Append(Edge edge) => m_edges.Add(edge);
        public IEnumerator<Edge> GetEnumerator() => m_edges.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
