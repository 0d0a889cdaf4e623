// Stand-in for the host's API: the kinds of change that trigger an updater, combinable.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ChangeType
    {
        private readonly HashSet<string> m_kinds;

        private ChangeType(IEnumerable<string> kinds)
        {
            m_kinds = new HashSet<string>(kinds);
        }

        internal static ChangeType Any => new ChangeType(new[] { "Any" });
        internal static ChangeType ElementDeletion => new ChangeType(new[] { "ElementDeletion" });
        internal static ChangeType ElementAddition => new ChangeType(new[] { "ElementAddition" });

        public static ChangeType ConcatenateChangeTypes(ChangeType first, ChangeType second) => new ChangeType(first.m_kinds.Concat(second.m_kinds));

        /// <summary>Stand-in plumbing: true when the change type covers the named kind (Any, ElementAddition, ElementDeletion).</summary>
        public bool Includes(string kind) => m_kinds.Contains(kind);
    }
}
