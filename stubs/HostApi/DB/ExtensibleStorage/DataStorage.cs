// Stand-in for the host's API: an element that only holds extensible storage (Element.GetEntity/SetEntity). An entity is kept in
// parameters named after its schema's GUID (one for the entity, one a field), so it survives the model file.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class DataStorage : Element
    {
        public DataStorage(Document document) : base(document) { }

        public static DataStorage Create(Document document)
        {
            var storage = new DataStorage(document);
            document.AddElement(storage);
            return storage;
        }

        internal static string EntityKey(Guid schemaGuid) => "Entity:" + schemaGuid.ToString("D");
    }
}
