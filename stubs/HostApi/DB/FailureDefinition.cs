// Stand-in for the host's API: a failure an add-in registers while the host starts, so that it can post it later; the host keeps them by id.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FailureDefinition
    {
        private static readonly Dictionary<FailureDefinitionId, FailureDefinition> s_definitions = new Dictionary<FailureDefinitionId, FailureDefinition>();

        private FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            Id = id;
            Severity = severity;
            MessageString = messageString;
        }

        public FailureDefinitionId Id { get; }
        public FailureSeverity Severity { get; }
        public string MessageString { get; }

        /// <summary>Registers the failure; an id registered already is refused, as the host refuses it.</summary>
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            lock (s_definitions)
            {
                if (s_definitions.ContainsKey(id))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The failure definition " + id.Guid + " is registered already.");
                }
                return s_definitions[id] = new FailureDefinition(id, severity, messageString);
            }
        }

        /// <summary>Stand-in plumbing: a new host starts with no failures registered.</summary>
        public static void Reset()
        {
            lock (s_definitions)
            {
                s_definitions.Clear();
            }
        }

        /// <summary>Stand-in plumbing: the registered failure of the id, else null.</summary>
        public static FailureDefinition Find(FailureDefinitionId id)
        {
            lock (s_definitions)
            {
                return s_definitions.TryGetValue(id, out var definition) ? definition : null;
            }
        }
    }
}
