// Stand-in for the host's API: the id of a registered failure definition (a warning or error the host can post).
using System;

namespace Autodesk.Revit.DB
{
    public class FailureDefinitionId : IEquatable<FailureDefinitionId>
    {
        public FailureDefinitionId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public bool Equals(FailureDefinitionId other) => other != null && other.Guid == Guid;
        public override bool Equals(object obj) => Equals(obj as FailureDefinitionId);
        public override int GetHashCode() => Guid.GetHashCode();
    }
}
