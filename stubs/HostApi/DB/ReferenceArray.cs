// Stand-in for the host's API: a list of references.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ReferenceArray
    {
        private readonly List<Reference> m_references = new List<Reference>();

        public int Size => m_references.Count;

        public Reference this[int index] => m_references[index];

        public void Append(Reference reference) => m_references.Add(reference);
    }
}
