// Stand-in for the host's API: the registry of updaters, which the host runs on the elements a transaction changed before it commits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private static readonly List<IUpdater> s_updaters = new List<IUpdater>();
        private static readonly List<Tuple<UpdaterId, ElementFilter, ChangeType>> s_triggers = new List<Tuple<UpdaterId, ElementFilter, ChangeType>>();

        public static void RegisterUpdater(IUpdater updater)
        {
            if (IsUpdaterRegistered(updater.GetUpdaterId()))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is registered already.");
            s_updaters.Add(updater);
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => s_updaters.Any(u => u.GetUpdaterId().Equals(id));

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => s_triggers.Add(Tuple.Create(id, filter, change));

        public static void UnregisterUpdater(UpdaterId id)
        {
            s_updaters.RemoveAll(u => u.GetUpdaterId().Equals(id));
            s_triggers.RemoveAll(t => t.Item1.Equals(id));
        }

        /// <summary>Stand-in plumbing: a new host starts with no updaters.</summary>
        public static void Reset()
        {
            s_updaters.Clear();
            s_triggers.Clear();
        }

        /// <summary>Stand-in plumbing: runs each updater whose triggers match the changed elements (the host does this before a transaction commits).</summary>
        public static void RunUpdaters(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            foreach (var updater in s_updaters.ToList())
            {
                var triggers = s_triggers.Where(t => t.Item1.Equals(updater.GetUpdaterId())).ToList();
                bool Passes(ElementId id) => triggers.Any(t => t.Item2.PassesFilter(document.GetElement(id)));
                var a = triggers.Any(t => t.Item3.Includes("ElementAddition")) ? added.Where(Passes).ToList() : new List<ElementId>();
                var m = triggers.Any(t => t.Item3.Includes("Any")) ? modified.Where(Passes).ToList() : new List<ElementId>();
                var d = triggers.Any(t => t.Item3.Includes("ElementDeletion")) ? deleted.ToList() : new List<ElementId>();
                if (a.Count + m.Count + d.Count > 0)
                    updater.Execute(new UpdaterData(document, a, m, d));
            }
        }
    }
}
