// Stand-in for the host's API: the points where two pieces of geometry meet.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class IntersectionResultArray : IEnumerable<IntersectionResult>
    {
        private readonly List<IntersectionResult> m_results = new List<IntersectionResult>();

        public int Size => m_results.Count;
        public bool IsEmpty => m_results.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("Result")]
        public IntersectionResult this[int index] => m_results[index];
        public IntersectionResult get_Item(int index) => m_results[index];

        /// <summary>Stand-in plumbing.</summary>
        public void Add(IntersectionResult result) => m_results.Add(result);
        public IEnumerator<IntersectionResult> GetEnumerator() => m_results.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
