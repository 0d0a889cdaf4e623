// Stand-in for the drawing database library: the ids of copied objects, each with the id of its copy.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class IdMapping : IEnumerable<IdPair>
    {
        private readonly Dictionary<ObjectId, IdPair> m_pairs = new Dictionary<ObjectId, IdPair>();

        public bool Contains(ObjectId id) => m_pairs.ContainsKey(id);

        public IdPair this[ObjectId id]
        {
            get => m_pairs[id];
            set => m_pairs[id] = value;
        }

        public IEnumerator<IdPair> GetEnumerator() => m_pairs.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
