// Stand-in for the steel modelling library: finds the host elements whose steel objects changed, by the link each element keeps to its steel object.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.AdvanceSteel.CADAccess
{
    public class RevitUpdater
    {
        private readonly HashSet<ElementId> m_changed = new HashSet<ElementId>();
        private readonly Dictionary<Guid, int> m_seen = new Dictionary<Guid, int>();

        public RevitUpdater(Document document)
        {
            Document = document;
            Remember(out _);
        }

        /// <summary>Stand-in plumbing: the host document whose elements are looked at.</summary>
        public Document Document { get; }
        /// <summary>Stand-in plumbing: the elements whose graphics are already up to date.</summary>
        public ISet<ElementId> AlreadyUpToDate { get; } = new HashSet<ElementId>();

        /// <summary>Collects the linked elements whose steel object is new, changed or gone since the updater was made.</summary>
        public void CollectChangedElements()
        {
            var before = new Dictionary<Guid, int>(m_seen);
            Remember(out var now);
            foreach (var link in now)
                if (!before.TryGetValue(link.Key, out var state) || state != link.Value)
                    Add(link.Key);
            foreach (var uid in before.Keys.Where(k => !now.ContainsKey(k)))
                Add(uid);
        }

        public IEnumerable<ElementId> GetChangedRvtIds() => m_changed.Where(id => !AlreadyUpToDate.Contains(id)).ToList();

        public void AddRvtIdsWithAlreadyUpToDateGraphics(IEnumerable<ElementId> ids)
        {
            if (ids != null)
                AlreadyUpToDate.UnionWith(ids);
        }

        /// <summary>The elements of a task whose change is delayed (a task that lists them) are left to that task.</summary>
        public void AddRevitElementsMarkedAsDelayed(object delayedTask) => AddRvtIdsWithAlreadyUpToDateGraphics(delayedTask as IEnumerable<ElementId>);

        private void Add(Guid uid)
        {
            var id = SteelElementProperties.GetRevitId(Document, uid);
            if (id != ElementId.InvalidElementId)
                m_changed.Add(id);
        }

        private void Remember(out Dictionary<Guid, int> now)
        {
            now = new Dictionary<Guid, int>();
            var database = DocumentManagement.DocumentManager.GetCurrentDatabase();
            if (database != null)
                foreach (var obj in database.Objects)
                    now[obj.GetUniqueId()] = obj.Version;
            m_seen.Clear();
            foreach (var item in now)
                m_seen[item.Key] = item.Value;
        }
    }
}
