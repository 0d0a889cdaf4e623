using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.SteelConnectionsDB.Tasks;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The changes the user made on the host side to steel elements, waiting to be applied to the
    /// steel model: each change in the order registered, with the values the UI shows for the
    /// elements meanwhile. Taken as a task, the changes run in one fabrication transaction.
    /// </summary>
    internal class ChangesFromRvt : IASTask
    {
        private List<ChangeInfo_BasicChange> _changes = new List<ChangeInfo_BasicChange>();
        private Dictionary<Tuple<Guid, ElementId>, ParameterValue> _uiTrickValues = new Dictionary<Tuple<Guid, ElementId>, ParameterValue>();
        private HashSet<ElementId> _calculatingRvtIds = new HashSet<ElementId>();

        public ChangesFromRvt(Document doc)
        {
            Doc = doc;
        }

        internal Document Doc { get; }

        /// <summary>The user interface told of code check results.</summary>
        public static IJointUINotifications CodeCheckUI { get; set; }

        /// <summary>The steel unique ids with the host elements they are linked to, as the worker needs them.</summary>
        public Dictionary<Guid, ElementId> RvtExtAssoc { get; set; } = new Dictionary<Guid, ElementId>();

        public string DefaultSteelMaterial { get; set; }
        public ElementId DefaultSteelMaterialId { get; set; } = ElementId.InvalidElementId;

        public string Description => string.Join(", ", _changes.Select(c => c.Description));

        /// <summary>Adds the change; its targets' elements count as calculating until it ran.</summary>
        public bool RegisterChange(ChangeInfo_BasicChange change)
        {
            if (change == null)
                return false;
            _changes.Add(change);
            var link = SteelModelManager.Instance.GetAttachments(Doc)?.RevitLink;
            if (link != null)
                foreach (var uid in change.TargetSteelElementIds)
                {
                    var id = link.GetRevitId(uid);
                    if (id != null && id != ElementId.InvalidElementId)
                        _calculatingRvtIds.Add(id);
                }
            return true;
        }

        public bool Any() => _changes.Count > 0;

        /// <summary>Whether a change of this type on the steel object waits to run.</summary>
        internal bool HasChange(Guid uid, SteelElementChangeType changeType) =>
            _changes.Any(c => c.ChangeType == changeType && c.TargetSteelElementIds.Contains(uid));

        /// <summary>Forgets the registered changes and the values shown for them.</summary>
        public void ClearChanges()
        {
            _changes = new List<ChangeInfo_BasicChange>();
            _uiTrickValues = new Dictionary<Tuple<Guid, ElementId>, ParameterValue>();
            _calculatingRvtIds = new HashSet<ElementId>();
        }

        /// <summary>A task of the registered changes; none when there are none.</summary>
        public IASTask GetTask()
        {
            if (!Any())
                return null;
            return new ChangesFromRvt(Doc)
            {
                _changes = _changes,
                _uiTrickValues = _uiTrickValues,
                _calculatingRvtIds = _calculatingRvtIds,
                DefaultSteelMaterial = DefaultSteelMaterial,
                DefaultSteelMaterialId = DefaultSteelMaterialId,
            };
        }

        /// <summary>True when a registered change targets the element's steel object.</summary>
        public bool ElementHasPendingChanges(ElementId elemId)
        {
            var uid = SteelModelManager.Instance.GetAttachments(Doc)?.RevitLink?.GetExtUniqueId(elemId) ?? Guid.Empty;
            return uid != Guid.Empty && _changes.Any(c => c.TargetSteelElementIds.Contains(uid));
        }

        internal bool IsCalculating(ElementId id) => _calculatingRvtIds.Contains(id);

        internal IEnumerable<ElementId> CalculatingRvtIds => _calculatingRvtIds;

        public void RemoveCalculatingRvtIds() => _calculatingRvtIds.Clear();

        /// <summary>Keeps the value the user gave the element's parameter, to be shown until the change ran.</summary>
        public void StoreUiTrickParamValue(Guid extId, ElementId paramId, ParameterValue value) => _uiTrickValues[Tuple.Create(extId, paramId)] = value;

        internal bool HasUiTrickParamValue(Guid extId, ElementId paramId, out ParameterValue value) => _uiTrickValues.TryGetValue(Tuple.Create(extId, paramId), out value);

        /// <summary>The move of a registered transform change of the object, composed in the order registered.</summary>
        internal bool HasUiTrickTransform(Guid extId, out Transform transform)
        {
            transform = null;
            foreach (var change in _changes.OfType<ChangeInfo_Transform>().Where(c => c.TargetSteelElementIds.Contains(extId)))
                transform = transform == null ? change.Transform : change.Transform.Multiply(transform);
            return transform != null;
        }

        /// <summary>A change from the joint dialog: registered with the document's other changes.</summary>
        public static void RegisterOrApplyJointDlgChange(Document doc, ChangeInfo_BasicChange change) =>
            SteelModelManager.Instance.GetAttachments(doc)?.RevitChanges.RegisterChange(change);

        /// <summary>Runs each change in one fabrication transaction; a change that fails is told in the error message.</summary>
        public override bool Execute(bool bPropagateASChanges)
        {
            bool allDone = true;
            using (var transaction = new FabricationOnlyTransaction(Doc, this, bPropagateASChanges))
            {
                foreach (var change in _changes)
                {
                    if (!change.Execute(Doc))
                    {
                        allDone = false;
                        ErrorMessage += change.Description + " could not be applied. ";
                    }
                }
                transaction.Commit();
            }
            Executed = true;
            return allDone;
        }

        /// <summary>The changes' targets as the closure, and the changes written one after the other.</summary>
        public override void BuildTaskData()
        {
            Closure = _changes.SelectMany(c => c.TargetSteelElementIds).Distinct().ToList();
            var link = SteelModelManager.Instance.GetAttachments(Doc)?.RevitLink;
            RvtExtAssoc = Closure.ToDictionary(uid => uid, uid => link?.GetRevitId(uid) ?? ElementId.InvalidElementId);
            using (var ms = new MemoryStream())
            {
                foreach (var change in _changes)
                    change.SaveTo(ms);
                BinaryData = ms.ToArray();
            }
        }

        public override string GetInfo() => $"{_changes.Count} change(s): {Description}";
    }
}
