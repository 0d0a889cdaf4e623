using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// A warning targets either an element id or an external uid; the unused one holds
    /// InvalidElementId or Guid.Empty.
    /// </summary>
    internal class Warning
    {
        internal ElementId _targetId;
        internal Guid _asUid;
        internal FailureDefinitionId _failId;
    }

    /// <summary>
    /// Collects warnings to post and the elements or uids whose existing warnings must be cleared,
    /// and serializes both to bytes.
    /// </summary>
    internal class MemoryWarningsList
    {
        internal List<Warning> Warnings { get; set; }
        HashSet<ElementId> _elemsRemovedWarnings = new HashSet<ElementId>();
        HashSet<Guid> _uidsRemovedWarnings = new HashSet<Guid>();

        internal MemoryWarningsList()
        {
        }

        internal MemoryWarningsList(MemoryWarningsList mwl)
        {
            // The sets and list are copied, but the Warning objects in the list are shared with
            // the source.
            _elemsRemovedWarnings = new HashSet<ElementId>(mwl._elemsRemovedWarnings);
            _uidsRemovedWarnings = new HashSet<Guid>(mwl._uidsRemovedWarnings);
            if (mwl.Warnings != null)
            {
                Warnings = new List<Warning>(mwl.Warnings);
            }
            else
                Warnings = null;
        }
        internal MemoryWarningsList(byte[] data)
        {
            // Fewer than four bytes cannot hold the warning count, so such data gives an empty
            // list.
            if (data.Length > 3)
            {
                int ptr = 0;
                // Layout: int32 warning count; per warning 16-byte failure id, 16-byte uid, int64
                // element id; then int32 count of int64 ids; then int32 count of 16-byte uids.
                int nrWarnings = BitConverter.ToInt32(data, ptr);
                ptr += 4;
                // With no warnings, Warnings stays null rather than empty, as in a new instance.
                if (0 < nrWarnings)
                {
                    Warnings = new List<Warning>(nrWarnings);
                    for (int idx = 0; idx < nrWarnings; idx++)
                    {
                        byte[] failB = new byte[16];
                        Array.Copy(data, ptr, failB, 0, 16);
                        ptr += 16;
                        byte[] uidB = new byte[16];
                        Array.Copy(data, ptr, uidB, 0, 16);
                        ptr += 16;
                        long targetElemIdValue = BitConverter.ToInt64(data, ptr);
                        ptr += 8;
                        Warning warn = new Warning
                        {
                            _targetId = new ElementId(targetElemIdValue),
                            _asUid = new Guid(uidB),
                            _failId = new FailureDefinitionId(new Guid(failB))
                        };
                        Warnings.Add(warn);
                    }
                }
                int nrIds = BitConverter.ToInt32(data, ptr);
                ptr += 4;
                for (int idx = 0; idx < nrIds; idx++)
                {
                    long idValue = BitConverter.ToInt64(data, ptr);
                    ptr += 8;
                    _elemsRemovedWarnings.Add(new ElementId(idValue));
                }
                int nrUids = BitConverter.ToInt32(data, ptr);
                ptr += 4;
                for (int idx = 0; idx < nrUids; idx++)
                {
                    byte[] uidB = new byte[16];
                    Array.Copy(data, ptr, uidB, 0, 16);
                    ptr += 16;
                    _uidsRemovedWarnings.Add(new Guid(uidB));
                }
            }
        }
        /// <summary>
        /// Clearing is only recorded here; it takes effect in Post.
        /// </summary>
        internal void ClearWarnings(ElementId id)
        {
            _elemsRemovedWarnings.Add(id);
        }
        internal void ClearWarnings(Guid uid)
        {
            _uidsRemovedWarnings.Add(uid);
        }
        internal void AddWarning(ElementId id, FailureDefinitionId failId)
        {
            if (Warnings == null)
            {
                Warnings = new List<Warning>();
            }
            Warning warn = new Warning { _targetId = id, _asUid = Guid.Empty, _failId = failId };
            Warnings.Add(warn);
        }
        internal void AddWarning(Guid uid, FailureDefinitionId failId)
        {
            if (Warnings == null)
            {
                Warnings = new List<Warning>();
            }
            Warning warn;
            warn = new Warning { _targetId = ElementId.InvalidElementId, _asUid = uid, _failId = failId };
            Warnings.Add(warn);
        }
        // call this only when list of elements has been changed
        internal int CountWarningsFor(ElementId id, Guid asUid)
        {
            int count = 0;
            if (Warnings != null)
            {
                foreach (var warn in Warnings)
                {
                    if ((warn._targetId != ElementId.InvalidElementId && warn._targetId == id) ||
                        (Guid.Empty != warn._asUid && warn._asUid == asUid))
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        public byte[] GetBinaryData()
        {
            int nrWarnings = (Warnings != null) ? Warnings.Count : 0;
            int nrIds = _elemsRemovedWarnings.Count;
            int nrUids = _uidsRemovedWarnings.Count;
            // Example: 2 warnings, 3 ids, 1 uid give 4 + 80 + 4 + 24 + 4 + 16 = 132 bytes, the
            // exact size the constructor reads back.
            int size = 4 + nrWarnings * (16 + 16 + 8) + 4 + nrIds * 8 + 4 + nrUids * 16;
            byte[] data = new byte[size];
            MemoryStream membuf = new MemoryStream(data, true);

            membuf.Write(BitConverter.GetBytes(nrWarnings), 0, 4);
            if (0 < nrWarnings)
            {
                foreach (var warn in Warnings)
                {
                    // Field order must match the byte[] constructor: failure id, uid, then element
                    // id.
                    membuf.Write(warn._failId.Guid.ToByteArray(), 0, 16);
                    membuf.Write(warn._asUid.ToByteArray(), 0, 16);
                    membuf.Write(BitConverter.GetBytes(warn._targetId.Value), 0, 8);
                }
            }
            membuf.Write(BitConverter.GetBytes(nrIds), 0, 4);
            foreach (ElementId id in _elemsRemovedWarnings)
            {
                // use long 8 bytes. Memory footprint wastes 2 kB per connection at most
                membuf.Write(BitConverter.GetBytes(id.Value), 0, 8);
            }
            membuf.Write(BitConverter.GetBytes(nrUids), 0, 4);
            foreach (Guid uid in _uidsRemovedWarnings)
            {
                membuf.Write(uid.ToByteArray(), 0, 16);
            }
            return data;
        }

        /// <summary>
        /// Clears before posting, so warnings removed and re-added in the same batch end up posted.
        /// </summary>
        internal void Post(Document doc)
        {
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            // remove all errors/warnings for removed objects
            foreach (ElementId id in _elemsRemovedWarnings)
            {
                RvtExtWarnings.ClearWarnings(doc, id);
                RvtExtWarnings.FlushWarnings(doc, id);
            }
            foreach (Guid uid in _uidsRemovedWarnings)
            {
                // att is used without a null check here, unlike the posting loop below.
                ElementId id = att.RevitLink.GetRevitId(uid);
                // A uid with no element of its own is resolved through its host element; if
                // neither resolves, it is skipped.
                if (ElementId.InvalidElementId == id)
                {
                    // the affected element could be hosted
                    Guid hostUid = att.SubelementsInfo.GetMainElement(uid);
                    if (Guid.Empty != hostUid)
                    {
                        id = att.RevitLink.GetRevitId(hostUid);
                    }
                }
                if (ElementId.InvalidElementId != id)
                {
                    RvtExtWarnings.ClearWarnings(doc, id);
                    RvtExtWarnings.FlushWarnings(doc, id);
                }
            }
            // process errors/warnings
            if (Warnings != null)
            {
                foreach (Warning warn in Warnings)
                {
                    // Warnings with a direct element id are posted even without steel attachments.
                    if (ElementId.InvalidElementId != warn._targetId)
                    {
                        RvtExtWarnings.PostWarning(doc, warn._targetId, warn._failId);
                    }
                    else if (att != null)
                    {
                        ElementId id = att.RevitLink.GetRevitId(warn._asUid);
                        if (ElementId.InvalidElementId == id)
                        {
                            // the affected element could be hosted
                            Guid hostUid = att.SubelementsInfo.GetMainElement(warn._asUid);
                            if (Guid.Empty != hostUid)
                            {
                                id = att.RevitLink.GetRevitId(hostUid);
                            }
                        }
                        if (ElementId.InvalidElementId != id)
                        {
                            RvtExtWarnings.PostWarning(doc, id, warn._failId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gathers every element whose warnings are to be cleared; uids are resolved like in Post,
        /// and unresolved ones are dropped.
        /// </summary>
        internal HashSet<ElementId> GetElemIdsToRemoveWarnings(Document doc)
        {
            HashSet<ElementId> conn = new HashSet<ElementId>();
            conn.UnionWith(_elemsRemovedWarnings);
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (att != null)
            {
                foreach (Guid uid in _uidsRemovedWarnings)
                {
                    // the affected element could be hosted
                    ElementId id = att.RevitLink.GetRevitId(uid);
                    if (ElementId.InvalidElementId == id)
                    {
                        Guid hostUid = att.SubelementsInfo.GetMainElement(uid);
                        if (Guid.Empty != hostUid)
                        {
                            id = att.RevitLink.GetRevitId(hostUid);
                        }
                    }
                    if (ElementId.InvalidElementId != id)
                    {
                        conn.Add(id);
                    }
                }
            }
            return conn;
        }
    }
}
