// Stand-in for the drawing database library: a list of object ids.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : IEnumerable<ObjectId>
    {
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        public int Count => m_ids.Count;

        public void Add(ObjectId id) => m_ids.Add(id);

        public IEnumerator<ObjectId> GetEnumerator() => m_ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
