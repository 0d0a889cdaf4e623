// Stand-in for the host's API: a set of materials, as older elements listed the materials they are made of.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class MaterialSet : IEnumerable
    {
        private readonly List<Element> m_materials = new List<Element>();

        public int Size => m_materials.Count;
        public bool IsEmpty => m_materials.Count == 0;

        public void Insert(Element material) => m_materials.Add(material);

        public IEnumerator GetEnumerator() => m_materials.GetEnumerator();
    }
}
