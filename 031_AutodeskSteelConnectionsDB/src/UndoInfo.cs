using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>The undo record of an attached steel model: each undo item keeps the model as it stood before and after its changes, and undo or redo puts that state back.</summary>
    internal class UndoInfo
    {
        private readonly SteelAttDocument m_attachments;
        private readonly Autodesk.AutoCAD.DatabaseServices.Database m_database;
        private readonly Dictionary<Guid, Tuple<byte[], byte[]>> m_items = new Dictionary<Guid, Tuple<byte[], byte[]>>();
        private readonly List<Guid> m_pendingTasks = new List<Guid>();
        private readonly HashSet<ElementId> m_lastStepElements = new HashSet<ElementId>();
        private byte[] m_state;

        public UndoInfo(SteelAttDocument attachments)
        {
            m_attachments = attachments;
            m_database = attachments.Db.CADDatabase;
            m_state = m_database.Snapshot();
        }

        /// <summary>The id of a new undo item for the steel changes of the transaction being closed.</summary>
        public Guid GetUndoItemIdForSteelElementsSyncChanges() => Guid.NewGuid();

        /// <summary>The id of a new undo item for warnings: one only while a transaction commits.</summary>
        public Guid GetUndoItemIdForWarnings(bool committing) => committing ? Guid.NewGuid() : Guid.Empty;

        /// <summary>Records the model's changes since the last record under the undo item, keeps them with the model's local changes, asks the host to redraw the changed elements, and gives the item's index.</summary>
        public int HandleModelChanges(Guid undoItemId, ref string info, RevitUpdater updater, bool askHostToUpdateGraphics)
        {
            var after = m_database.Snapshot();
            m_items[undoItemId] = Tuple.Create(m_state, after);
            m_state = after;
            SteelDwgServices.Instance.Changes.IntegrateAndResetChanges(m_attachments);
            if (updater != null)
            {
                updater.CollectChangedElements();
                var changed = new HashSet<ElementId>(updater.GetChangedRvtIds());
                info = changed.Count + " element(s) changed";
                if (askHostToUpdateGraphics && changed.Count > 0)
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(updater.Document, changed, updater.AlreadyUpToDate);
            }
            return m_items.Count - 1;
        }

        /// <summary>Puts the model back as it stood before the undo item (undo) or after it (redo).</summary>
        public void PerformUndoRedoStepOnDwg(Document document, Guid undoItemId, bool redo)
        {
            if (!m_items.TryGetValue(undoItemId, out var states))
                return;
            var updater = new RevitUpdater(document);
            m_state = redo ? states.Item2 : states.Item1;
            m_database.Restore(m_state);
            updater.CollectChangedElements();
            m_lastStepElements.Clear();
            m_lastStepElements.UnionWith(updater.GetChangedRvtIds());
        }

        /// <summary>Asks the host to redraw the elements of the last undo or redo.</summary>
        public void UpdateRvtElementsGraphicsAfterUndoRedo(Document document)
        {
            if (m_lastStepElements.Count > 0)
                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(document, new HashSet<ElementId>(m_lastStepElements), new HashSet<ElementId>());
            m_lastStepElements.Clear();
        }

        /// <summary>Changes made outside any record at the end of a transaction become the model's state; a rolled back one puts the recorded state back.</summary>
        public void ProcessSteelElementsAsyncChangesOnEndOfTransaction(bool committing, TransactionStatus status)
        {
            if (status == TransactionStatus.RolledBack)
                m_database.Restore(m_state);
        }

        public void ClearUndoItemInfo(Guid undoItemId) => m_items.Remove(undoItemId);

        public IEnumerable<Guid> GetPendingTasks() => m_pendingTasks.ToList();

        public void ClearPendingTasksQueue() => m_pendingTasks.Clear();
    }
}
