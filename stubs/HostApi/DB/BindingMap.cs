// Stand-in for the host's API: the project parameters of a document, a binding for each definition (a shared parameter by its GUID).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BindingMap
    {
        private readonly Dictionary<Definition, Binding> m_bindings = new Dictionary<Definition, Binding>();
        private readonly Dictionary<Definition, ForgeTypeId> m_groups = new Dictionary<Definition, ForgeTypeId>();

        internal BindingMap(Document document) { }

        private Definition Find(Definition definition) => m_bindings.Keys.FirstOrDefault(d => d == definition
            || d is ExternalDefinition shared && definition is ExternalDefinition other && shared.GUID == other.GUID);

        public Binding this[Definition definition] => Find(definition) is Definition found ? m_bindings[found] : null;

        public bool Contains(Definition definition) => Find(definition) != null;

        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (Contains(definition)) return false;
            m_bindings[definition] = binding;
            m_groups[definition] = groupTypeId;
            return true;
        }

        public int Size => m_bindings.Count;

        /// <summary>Stand-in plumbing: the bound definitions, which the host lists in an element's properties.</summary>
        public IEnumerable<KeyValuePair<Definition, Binding>> Bindings => m_bindings;
    }
}
