// Stand-in for the host's API: a force provider that keeps a copy of another provider's forces for some members, under its own name.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class CachedForcePropviderAddIn : IForceProviderAddIn
    {
        private readonly string m_name;
        private readonly Dictionary<string, Dictionary<ElementId, IList<MemberForces>>> m_forces = new Dictionary<string, Dictionary<ElementId, IList<MemberForces>>>();

        public CachedForcePropviderAddIn(string name) { m_name = name; }

        public string GetName() => m_name;

        public List<string> GetForcePaths(Document document) => m_forces.Keys.ToList();

        public IList<MemberForces> GetMemberForces(Document document, string path, ElementId memberId) =>
            m_forces.TryGetValue(path ?? string.Empty, out var members) && members.TryGetValue(memberId, out var forces) ? forces : new List<MemberForces>();

        /// <summary>Copies the members' forces under every path of the registered provider of that name; false when there is no such
        /// provider or it has no path.</summary>
        public bool FillPathsAndDataFrom(string addInName, List<ElementId> memberIds, Document document)
        {
            if (!(ForceProviderAddInManager.GetInstance().GetAddIn(addInName) is IForceProviderAddIn source))
                return false;
            m_forces.Clear();
            foreach (string path in source.GetForcePaths(document))
                m_forces[path] = memberIds.ToDictionary(id => id, id => source.GetMemberForces(document, path, id));
            return m_forces.Count > 0;
        }
    }
}
