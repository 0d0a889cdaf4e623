// Stand-in for the host's API: the faces of a solid.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FaceArray : IEnumerable<Face>
    {
        private readonly List<Face> m_faces = new List<Face>();

        public int Size => m_faces.Count;
        public bool IsEmpty => Size == 0;

        /// <summary>Stand-in plumbing.</summary>
        public void Append(Face face) => m_faces.Add(face);
        public IEnumerator<Face> GetEnumerator() => m_faces.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
