// Stand-in for the host's API: the host's side of steel elements; keeps the steel add-in's callback and library, and what it asked the host to do.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Steel
{
    public class SteelModelManager
    {
        private static readonly SteelModelManager s_instance = new SteelModelManager();
        private readonly Dictionary<Document, SteelElementTempGeometryContainer> m_tempGeometry = new Dictionary<Document, SteelElementTempGeometryContainer>();

        public static SteelModelManager GetInstance() => s_instance;

        /// <summary>Stand-in plumbing: the registered callback, which the host calls for steel element work.</summary>
        public ISteelModelCallback Callback { get; private set; }
        /// <summary>Stand-in plumbing: the registered steel library.</summary>
        public object Library { get; private set; }
        /// <summary>Stand-in plumbing: the elements whose graphics the add-in asked the host to regenerate.</summary>
        public HashSet<ElementId> GraphicsUpdatesRequested { get; } = new HashSet<ElementId>();
        /// <summary>Stand-in plumbing: the undo items the add-in created, in order.</summary>
        public List<Guid> UndoItems { get; } = new List<Guid>();
        /// <summary>Stand-in plumbing: the host's log of the add-in's delayed tasks and connection updates.</summary>
        public List<string> Log { get; } = new List<string>();

        public void RegisterExtModelCallback(ISteelModelCallback callback) => Callback = callback;
        public void RegisterExtModelLibrary(object library) => Library = library;
        public void UnregisterExtModelLibrary() => Library = null;

        /// <summary>True in the host process itself; the host runs no secondary processes here.</summary>
        public bool IsPrimaryProcess() => true;
        public bool IsAnySteelTaskSecondaryData(Document document) => false;

        public void RequestGraphicalUpdateForSteelElements(Document document, ISet<ElementId> ids, ISet<ElementId> alreadyUpdated)
        {
            foreach (var id in ids)
                if (!alreadyUpdated.Contains(id))
                    GraphicsUpdatesRequested.Add(id);
        }

        public void ClearSubElementsCacheForExternalEntities(Document document, IList<Guid> uids) { }
        public void RebuildSteelSubelementsGraphicsCache(Document document, IDictionary<ElementId, Guid> ids) => RequestGraphicalUpdateForSteelElements(document, new HashSet<ElementId>(ids.Keys), new HashSet<ElementId>());

        /// <summary>Runs a task of the add-in at once, through its callback, as the host does when it is idle.</summary>
        public void ExecuteTask(Document document, Guid taskId)
        {
            Log.Add("task " + taskId);
            if (Callback != null && Callback.GetTaskData(document, taskId, out var data, out var size))
            {
                Callback.ExecuteTask(document, taskId, data, size, out var result, out var resultSize);
                Callback.TaskExecuted(document, taskId, resultSize, result, new HashSet<ElementId>(), new List<SteelElementGeometryHistoryData>());
            }
        }

        public void DelayedTaskExecuted(Document document, int undoIndex, string info) => Log.Add("delayed task executed: " + info);
        public void ConnectionUpdateRequested(Document document, string connectionId, string changes) => Log.Add("connection " + connectionId + " update: " + changes);
        public void CreateSteelElementsUndoItem(Document document, Guid undoItemId) => UndoItems.Add(undoItemId);

        public SteelElementTempGeometryContainer GetSteelElementTempGeometryContainer(Document document)
        {
            if (!m_tempGeometry.TryGetValue(document, out var container))
            {
                container = new SteelElementTempGeometryContainer();
                m_tempGeometry[document] = container;
            }
            return container;
        }
    }
}
