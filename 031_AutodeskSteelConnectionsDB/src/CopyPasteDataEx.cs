using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AdvanceSteel.DocumentManagement;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The steel side of one cut or copy: the copied elements' steel handles, the copied materials,
    /// the clipboard database, and after the paste the pasted handle and unique id of each copied
    /// object, with which the pasted elements are linked to their pasted steel objects.
    /// </summary>
    internal class CopyPasteDataEx
    {
        private readonly Dictionary<ElementId, string> _origId2OrigHandle = new Dictionary<ElementId, string>();
        private readonly Dictionary<ElementId, string> _origMatId2OrigUniqueId = new Dictionary<ElementId, string>();
        private readonly Dictionary<ElementId, ElementId> _pastedElements = new Dictionary<ElementId, ElementId>();
        private readonly Dictionary<ElementId, ElementId> _pastedMaterials = new Dictionary<ElementId, ElementId>();
        private readonly Dictionary<string, string> _copyHandle2PasteHandle = new Dictionary<string, string>();

        /// <summary>The clipboard: a database holding the copied steel objects.</summary>
        public Autodesk.AutoCAD.DatabaseServices.Database CopyDb { get; set; }

        /// <summary>The unique id of each copied steel object with the unique id of its pasted copy.</summary>
        public IDictionary<Guid, Guid> CopyPasteUidsMap { get; } = new Dictionary<Guid, Guid>();

        public PasteDbUtl PasteUtil { get; set; }

        public void InitOrigId2OrigHandle(Document sourceDoc, IList<ElementId> copiedElems)
        {
            var link = SteelModelManager.Instance.GetAttachments(sourceDoc)?.RevitLink;
            _origId2OrigHandle.Clear();
            foreach (var id in copiedElems)
            {
                var handle = link?.GetExtHandle(id);
                if (!string.IsNullOrEmpty(handle))
                    _origId2OrigHandle[id] = handle;
            }
        }

        public void InitOrigMatId2OrigUniqueId(Document sourceDoc, IList<ElementId> materialIds)
        {
            _origMatId2OrigUniqueId.Clear();
            foreach (var id in materialIds)
            {
                var material = sourceDoc.GetElement(id);
                if (material != null)
                    _origMatId2OrigUniqueId[id] = material.UniqueId;
            }
        }

        public void RegisterPastedElement(ElementId origId, ElementId pastedId) => _pastedElements[origId] = pastedId;

        public void RegisterPastedMaterial(ElementId origId, ElementId pastedId) => _pastedMaterials[origId] = pastedId;

        /// <summary>Takes the handles the inserted copies got, and the unique ids of the copied and pasted objects.</summary>
        public void InitCopyHandle2PasteHandle(IdMappingEventArgs args)
        {
            var target = DocumentManager.GetCurrentDocument()?.CurrentDatabase;
            var clipboard = CopyDb?.OpenDatabase;
            foreach (var pair in args.IdMap)
            {
                string copyHandle = pair.Key.OldIdPtr.ToInt64().ToString("X", CultureInfo.InvariantCulture);
                string pasteHandle = pair.Value.OldIdPtr.ToInt64().ToString("X", CultureInfo.InvariantCulture);
                _copyHandle2PasteHandle[copyHandle] = pasteHandle;
                var copyUid = clipboard?.getUidDictionary().GetUid(copyHandle) ?? Guid.Empty;
                var pasteUid = target?.getUidDictionary().GetUid(pasteHandle) ?? Guid.Empty;
                if (copyUid != Guid.Empty && pasteUid != Guid.Empty)
                    CopyPasteUidsMap[copyUid] = pasteUid;
            }
        }

        /// <summary>Links each pasted element to the pasted copy of its element's steel object.</summary>
        public void RemapExtObjectIdForPastedElem(Document targetDoc)
        {
            var target = SteelModelManager.Instance.GetAttachments(targetDoc)?.Db;
            if (target == null)
                return;
            foreach (var pasted in _pastedElements)
            {
                if (!_origId2OrigHandle.TryGetValue(pasted.Key, out var origHandle) || !_copyHandle2PasteHandle.TryGetValue(origHandle, out var pasteHandle))
                    continue;
                var uid = target.getUidDictionary().GetUid(pasteHandle);
                var element = targetDoc.GetElement(pasted.Value);
                if (uid != Guid.Empty && element != null)
                {
                    SteelElementProperties.RemoveFromElement(element);
                    SteelElementProperties.AddToElement(element, uid, true);
                }
            }
        }

        /// <summary>Ends the replacement of the pasted elements' parents.</summary>
        public void AfterReplaceDummyParents(Document targetDoc) => PasteUtil = null;

        /// <summary>The cut is gone: the clipboard database is released.</summary>
        public void OnRemoveCutting()
        {
            CopyDb?.ReleaseDatabase();
            CopyDb = null;
        }
    }
}
