// Stand-in for the host's API: a document's library of direct shape definitions, types found by a definition id.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// One library per document, held weakly with it; each id names one type, and an unknown id
    /// finds InvalidElementId.
    /// </summary>
    public class DirectShapeLibrary
    {
        private static readonly ConditionalWeakTable<Document, DirectShapeLibrary> s_libraries = new ConditionalWeakTable<Document, DirectShapeLibrary>();
        private readonly Dictionary<string, ElementId> m_types = new Dictionary<string, ElementId>();

        public static DirectShapeLibrary GetDirectShapeLibrary(Document document) => s_libraries.GetValue(document, _ => new DirectShapeLibrary());

        public void AddDefinitionType(string id, ElementId typeId)
        {
            if (m_types.ContainsKey(id))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The definition id is already in the library.", nameof(id));
            }
            m_types[id] = typeId;
        }

        public ElementId FindDefinitionType(string id) => m_types.TryGetValue(id, out var typeId) ? typeId : ElementId.InvalidElementId;
    }
}
