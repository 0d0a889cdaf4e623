// Stand-in for the host's API: one parameter to add to the project: its type id, its schema with the schemas it depends on, its bindings and group.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ForgeSchemaClosure
    {
        public ForgeSchemaClosure(string typeId, string schema, IDictionary<string, string> dependencies, IList<string> categoryBindings, string groupId, bool isInstance, bool isHidden)
        {
            if (string.IsNullOrWhiteSpace(typeId) || string.IsNullOrWhiteSpace(schema))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A parameter needs a type id and a schema.");
            }
            TypeId = typeId;
            Schema = schema;
            Dependencies = new Dictionary<string, string>(dependencies ?? new Dictionary<string, string>());
            CategoryBindings = new List<string>(categoryBindings ?? new List<string>());
            GroupId = groupId;
            IsInstance = isInstance;
            IsHidden = isHidden;
        }

        public string TypeId { get; }
        public string Schema { get; }
        public IDictionary<string, string> Dependencies { get; }
        public IList<string> CategoryBindings { get; }
        public string GroupId { get; }
        public bool IsInstance { get; }
        public bool IsHidden { get; }
    }
}
