// Stand-in for the host's API: passes the elements that hold an entity of the schema.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid m_schemaGuid;

        public ExtensibleStorageFilter(Guid schemaGuid)
        {
            m_schemaGuid = schemaGuid;
        }

        public override bool PassesFilter(Element element) => element.ParameterStore.ContainsKey(DataStorage.EntityKey(m_schemaGuid));
    }
}
