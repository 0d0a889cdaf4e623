using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Tasks;
using Autodesk.SteelConnectionsDB.UI;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// A host document's attached steel model: the steel document and database it is loaded in,
    /// the link between host elements and steel objects, the changes and tasks waiting for it,
    /// its transaction state and undo record, and the subelements of its elements.
    /// </summary>
    internal class SteelAttDocument
    {
        private UndoInfo _undoInfo;

        /// <summary>The fabrication transaction under way: how deep it is nested and whether it only reads.</summary>
        internal class TransactionInfo
        {
            public int Embedded { get; set; }
            public bool ReadOnly { get; set; }
        }

        public SteelAttDocument(Document rvtDoc)
        {
            RvtDoc = rvtDoc;
            RevitLink = new RvtExtLink_Std(rvtDoc);
            RevitChanges = new ChangesFromRvt(rvtDoc);
            RedrawASync = new RedrawRvtElements(rvtDoc);
        }

        public Document RvtDoc { get; }
        public RvtExtLink RevitLink { get; set; }
        public Autodesk.AdvanceSteel.DocumentManagement.Document ASDoc { get; set; }
        public Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase Db { get; set; }
        public string ExtModelId { get; set; }
        /// <summary>The file the model was loaded from, deleted when it closes.</summary>
        public string ExtModelFilePath { get; set; }
        public bool NewlyCreated { get; set; }
        public TransactionInfo TransInfo { get; set; }
        public DefaultsProvider DefProvider { get; set; } = new DefaultsProvider();
        public ChangesFromRvt RevitChanges { get; }
        public TasksQueue Tasks { get; } = new TasksQueue();
        public SubelementsInfo SubelementsInfo { get; } = new SubelementsInfo();
        public RedrawRvtElements RedrawASync { get; }
        /// <summary>The changes made to the model and not yet checked in.</summary>
        public SteelModelChangesIncrement ModelChanges { get; set; }
        /// <summary>The unique ids of the custom connection templates the model holds.</summary>
        public HashSet<Guid> CustomConnectionTemplateUids { get; } = new HashSet<Guid>();
        /// <summary>The connection whose dialog is open, empty when none is.</summary>
        public Guid ConnectionBeingEditedNow { get; set; }

        /// <summary>The undo record of the model's database, made when first asked for.</summary>
        public UndoInfo GetUndoInfo()
        {
            if (_undoInfo == null && Db?.CADDatabase != null)
                _undoInfo = new UndoInfo(this);
            return _undoInfo;
        }

        /// <summary>The element's steel object, by the model's id and the object's unique id.</summary>
        public ExtObjectId GetExtObjectId(ElementId rvtId) => new ExtObjectId { ExtId = RevitLink.GetExtUniqueId(rvtId), ModelId = ExtModelId };

        /// <summary>Elements whose changes wait in the registered changes or in a queued task.</summary>
        public bool IsElementCalculating(ElementId id) => GetAllCalculatingIds().Contains(id);

        public ISet<ElementId> GetAllCalculatingIds() =>
            new HashSet<ElementId>(RevitChanges.CalculatingRvtIds.Concat(QueuedChanges().SelectMany(c => c.CalculatingRvtIds)));

        /// <summary>The value the user gave a parameter of the object, while the change waits.</summary>
        public bool HasUiTrickParamValue(Guid extId, ElementId paramId, out ParameterValue value)
        {
            if (RevitChanges.HasUiTrickParamValue(extId, paramId, out value))
                return true;
            foreach (var changes in QueuedChanges())
                if (changes.HasUiTrickParamValue(extId, paramId, out value))
                    return true;
            return false;
        }

        /// <summary>The move of the object, while its transform change waits.</summary>
        public bool HasUiTrickTransform(Guid extId, out Transform transform)
        {
            if (RevitChanges.HasUiTrickTransform(extId, out transform))
                return true;
            foreach (var changes in QueuedChanges())
                if (changes.HasUiTrickTransform(extId, out transform))
                    return true;
            return false;
        }

        /// <summary>Erases the model's parts, features and connection means that no host element links and no joint drives.</summary>
        public void PurgeASModel()
        {
            if (Db == null)
                return;
            var linked = new HashSet<Guid>(RevitLink.GetAllExternalIds());
            using (var access = new Autodesk.AdvanceSteel.DocumentManagement.DocumentAccess(ASDoc, false))
            {
                foreach (var id in Db.GetObjectIds(SteelDwgServices.GetFilterForRvtUserRelevantObjects()))
                {
                    if (FilerObject.GetFilerObject(id) is ConstructionElement obj && !(obj is PassiveConstructionObject)
                        && !linked.Contains(obj.GetUniqueId()) && !obj.HasDrivingPassiveConstructionObject)
                        obj.DelFromDb();
                }
                access.Commit();
            }
        }

        private IEnumerable<ChangesFromRvt> QueuedChanges() => Tasks.All.OfType<ChangesFromRvt>();
    }
}
