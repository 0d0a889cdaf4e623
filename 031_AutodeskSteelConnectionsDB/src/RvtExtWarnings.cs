/*
 * Collects steel-model warnings for document elements and hands them to the document as failure
 * messages. RvtExtWarnings.PostWarning either queues a failure id per element in a per-document
 * pending map or, while MemoryWarnings is set, records it in a MemoryWarningsList instead. A
 * MemoryWarningsList can be turned into bytes and read back. Its Post clears warnings for the
 * elements and steel Guids marked as cleared, then re-posts its stored warnings, resolving Guids
 * to element ids with a fallback to the hosting element. Queued warnings reach the document only
 * through FlushWarnings, called directly or when a LazyFailureGatekeeper is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// One recorded warning. AddWarning fills exactly one target: an element, with _asUid left as
    /// Guid.Empty, or a steel object, with _targetId set to InvalidElementId.
    /// </summary>
    internal class Warning
    {
        internal ElementId _targetId;
        internal Guid _asUid;
        internal FailureDefinitionId _failId;
    }

    /// <summary>
    /// Warnings and clear requests gathered in memory, so they can be stored as bytes and applied
    /// to a document later through Post.
    /// </summary>
    internal class MemoryWarningsList
    {
        /// <summary>
        /// Null until the first AddWarning or a deserialized count above zero; every reader checks
        /// for null.
        /// </summary>
        internal List<Warning> Warnings { get; set; }
        /// <summary>
        /// Elements and steel Guids whose existing warnings Post clears before it posts the stored
        /// ones.
        /// </summary>
        HashSet<ElementId> _elemsRemovedWarnings = new HashSet<ElementId>();
        HashSet<Guid> _uidsRemovedWarnings = new HashSet<Guid>();

        internal MemoryWarningsList()
        {
        }

        /// <summary>
        /// The two sets and the list are copied, but the Warning objects in the list are shared
        /// with the source.
        /// </summary>
        internal MemoryWarningsList(MemoryWarningsList mwl)
        {
            _elemsRemovedWarnings = new HashSet<ElementId>(mwl._elemsRemovedWarnings);
            _uidsRemovedWarnings = new HashSet<Guid>(mwl._uidsRemovedWarnings);
            if (mwl.Warnings != null)
            {
                Warnings = new List<Warning>(mwl.Warnings);
            }
            else
                Warnings = null;
        }
        /// <summary>
        /// Reads the layout GetBinaryData writes: a 4-byte warning count, 40 bytes per warning
        /// (failure Guid 16, steel Guid 16, element id value 8), a 4-byte count with 8 bytes per
        /// cleared element, then a 4-byte count with 16 bytes per cleared Guid. For 2 warnings, 1
        /// element and no Guids that is 4+80+4+8+4 = 100 bytes.
        /// </summary>
        internal MemoryWarningsList(byte[] data)
        {
            // A buffer of 3 bytes or fewer gives an empty list. A longer buffer must hold
            // everything its counts claim, or BitConverter or Array.Copy throws.
            if (data.Length > 3)
            {
                int ptr = 0;
                int nrWarnings = BitConverter.ToInt32(data, ptr);
                ptr += 4;
                // A zero or negative count skips the loop and leaves Warnings null; reading goes
                // on right after the count.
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
        /// Only records the id; warnings already in Warnings stay and are still posted by Post.
        /// </summary>
        internal void ClearWarnings(ElementId id)
        {
            _elemsRemovedWarnings.Add(id);
        }
        internal void ClearWarnings(Guid uid)
        {
            _uidsRemovedWarnings.Add(uid);
        }
        /// <summary>
        /// Duplicates are kept here, unlike in the per-element pending lists of RvtExtWarnings.
        /// </summary>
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
            // A warning counts if its valid element id equals id or its non-empty Guid equals
            // asUid. With warnings on element 7, on element 9 and on Guid g, (7, Guid.Empty) gives
            // 1 and (7, g) gives 2.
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
            // The size is computed from the three counts with the same layout the byte-array
            // constructor reads, so the fixed-size MemoryStream over data is filled exactly;
            // writing past it would throw.
            int size = 4 + nrWarnings * (16 + 16 + 8) + 4 + nrIds * 8 + 4 + nrUids * 16;
            byte[] data = new byte[size];
            MemoryStream membuf = new MemoryStream(data, true);

            membuf.Write(BitConverter.GetBytes(nrWarnings), 0, 4);
            if (0 < nrWarnings)
            {
                foreach (var warn in Warnings)
                {
                    // Guid.ToByteArray matches the Guid(byte[]) constructor used in reading, and
                    // the counts and id values use BitConverter's machine byte order on both
                    // sides.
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
        /// Clearing runs first because ClearWarnings drops an element's pending list, so posting
        /// afterwards keeps the stored warnings from being wiped. If RvtExtWarnings.MemoryWarnings
        /// is set while this runs, PostWarning records into that list instead of the pending map.
        /// </summary>
        internal void Post(Document doc)
        {
            // Without an attachment, Guid-based clears and Guid-based warnings are skipped;
            // element-based ones still apply.
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            // remove all errors/warnings for removed objects
            foreach (ElementId id in _elemsRemovedWarnings)
            {
                RvtExtWarnings.ClearWarnings(doc, id);
                RvtExtWarnings.FlushWarnings(doc, id);
            }
            if (att != null)
            foreach (Guid uid in _uidsRemovedWarnings)
            {
                // att is checked for null before this loop, like in the posting loop below.
                ElementId id = att.RevitLink.GetRevitId(uid);
                // A Guid without an element of its own is resolved through its main element from
                // SubelementsInfo; if neither resolves, the clear is dropped.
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
                    // Warnings stored by element id are posted directly. Those stored by Guid need
                    // the attachment and the same host fallback, and are dropped if nothing
                    // resolves.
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
        /// Gives the element ids whose warnings Post would clear, resolving Guids the same way;
        /// this method itself posts and clears nothing.
        /// </summary>
        internal HashSet<ElementId> GetElemIdsToRemoveWarnings(Document doc)
        {
            HashSet<ElementId> conn = new HashSet<ElementId>();
            conn.UnionWith(_elemsRemovedWarnings);
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            // With no attachment only the stored element ids are returned.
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

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// The warnings the steel model raises on document elements: their failure definitions, the
    /// warnings waiting per element until they are flushed to the document, and the list kept in
    /// memory while a model change is replayed.
    /// </summary>
    internal static class RvtExtWarnings
    {
        /// <summary>
        /// Fixed failure definition ids, one per kind of steel warning; FlushWarnings builds a
        /// FailureMessage from whichever one was posted.
        /// </summary>
        internal static FailureDefinitionId ConnectionFailedWarning { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b01"));
        internal static FailureDefinitionId InvalidNoInputObjects { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b02"));
        internal static FailureDefinitionId InvalidConnectionInputWarning { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b03"));
        internal static FailureDefinitionId CouldNotAddFabricationDataToInputElements { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b04"));
        internal static FailureDefinitionId ModifiersOutsideWereDeletedWarning { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b05"));
        internal static FailureDefinitionId InvalidContourCut_Error { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b06"));
        internal static FailureDefinitionId WrongModifier { get; } = new FailureDefinitionId(new Guid("3b6f2b1e-7a51-4c1f-9d2a-0c1e5f6a7b07"));

        /// <summary>Told when the connection's parameters are asked for while the steel model copies it.</summary>
        internal static string ModificationOfConnectionParametersIsNotAllowedWarning => "The connection's parameters cannot be modified while the connection is being copied.";

        /// <summary>The warnings collected while a change of the steel model is replayed; null outside it.</summary>
        internal static MemoryWarningsList MemoryWarnings { get; set; }

        /// <summary>Warnings posted per document and element, waiting to be flushed.</summary>
        private static readonly Dictionary<Document, Dictionary<ElementId, List<FailureDefinitionId>>> s_pending = new Dictionary<Document, Dictionary<ElementId, List<FailureDefinitionId>>>();
        /// <summary>
        /// Only filled by Register, and being a HashSet, repeated registration adds nothing.
        /// </summary>
        private static readonly HashSet<FailureDefinitionId> s_registered = new HashSet<FailureDefinitionId>();

        /// <summary>Registers the failure definitions of the steel warnings, once per session.</summary>
        internal static void Register()
        {
            s_registered.UnionWith(new[] { ConnectionFailedWarning, InvalidNoInputObjects, InvalidConnectionInputWarning, CouldNotAddFabricationDataToInputElements, ModifiersOutsideWereDeletedWarning, InvalidContourCut_Error, WrongModifier });
        }

        /// <summary>
        /// Creates the document's pending map on first use, so each caller gets a live map even for
        /// a document nothing was posted to.
        /// </summary>
        private static Dictionary<ElementId, List<FailureDefinitionId>> Pending(Document doc)
        {
            if (!s_pending.TryGetValue(doc, out var pending))
            {
                pending = new Dictionary<ElementId, List<FailureDefinitionId>>();
                s_pending[doc] = pending;
            }
            return pending;
        }

        /// <summary>
        /// While MemoryWarnings is set, the warning goes only to that list and the pending map is
        /// untouched. Otherwise each element keeps one entry per failure id: posting the same
        /// failId twice for an element leaves one entry.
        /// </summary>
        internal static void PostWarning(Document doc, ElementId id, FailureDefinitionId failId)
        {
            if (MemoryWarnings != null)
            {
                MemoryWarnings.AddWarning(id, failId);
                return;
            }
            var pending = Pending(doc);
            if (!pending.TryGetValue(id, out var list))
            {
                list = new List<FailureDefinitionId>();
                pending[id] = list;
            }
            if (!list.Contains(failId))
                list.Add(failId);
        }

        /// <summary>
        /// Resolves the Guid through the document's link. Unlike MemoryWarningsList.Post there is
        /// no host fallback, so a Guid without its own element, or a document without an
        /// attachment, drops the warning.
        /// </summary>
        internal static void PostWarning(Document doc, Guid asUid, FailureDefinitionId failId)
        {
            if (MemoryWarnings != null)
            {
                MemoryWarnings.AddWarning(asUid, failId);
                return;
            }
            ElementId id = SteelModelManager.Instance.GetAttachments(doc)?.RevitLink.GetRevitId(asUid) ?? ElementId.InvalidElementId;
            if (ElementId.InvalidElementId != id)
                PostWarning(doc, id, failId);
        }

        /// <summary>
        /// Records the clear in MemoryWarnings when it is set, and also drops the element's pending
        /// warnings at once.
        /// </summary>
        internal static void ClearWarnings(Document doc, ElementId id)
        {
            if (MemoryWarnings != null)
                MemoryWarnings.ClearWarnings(id);
            Pending(doc).Remove(id);
        }

        /// <summary>
        /// An unresolved Guid is still recorded in MemoryWarnings, but no pending list is dropped.
        /// </summary>
        internal static void ClearWarnings(Document doc, Guid asUid)
        {
            if (MemoryWarnings != null)
                MemoryWarnings.ClearWarnings(asUid);
            ElementId id = SteelModelManager.Instance.GetAttachments(doc)?.RevitLink.GetRevitId(asUid) ?? ElementId.InvalidElementId;
            if (ElementId.InvalidElementId != id)
                Pending(doc).Remove(id);
        }

        /// <summary>Hands the warnings waiting on one element to the document as failures.</summary>
        internal static void FlushWarnings(Document doc, ElementId id)
        {
            // The entry is removed before posting, so a second flush of the same element posts
            // nothing.
            var pending = Pending(doc);
            if (!pending.TryGetValue(id, out var list))
                return;
            pending.Remove(id);
            foreach (var failId in list)
            {
                var message = new FailureMessage(failId);
                message.SetFailingElement(id);
                doc.PostFailure(message);
            }
        }

        /// <summary>Hands every waiting warning of the document to it; returns the elements warned about.</summary>
        internal static HashSet<ElementId> FlushWarnings(this Document doc)
        {
            // Keys are copied first because FlushWarnings(doc, id) removes each one from the
            // dictionary, and changing a Dictionary while enumerating it throws.
            var ids = new HashSet<ElementId>(Pending(doc).Keys);
            foreach (var id in ids)
                FlushWarnings(doc, id);
            return ids;
        }

        /// <summary>The warnings of an element (or of its steel object) in the list kept in memory.</summary>
        internal static int CountOfAsyncWarnings(Document doc, ElementId id, Guid asUid) => MemoryWarnings?.CountWarningsFor(id, asUid) ?? 0;

        /// <summary>
        /// Guid.Empty means only warnings stored by element id are counted; with no MemoryWarnings
        /// the count is 0.
        /// </summary>
        internal static int CountOfAsyncWarnings(Document doc, ElementId id) => CountOfAsyncWarnings(doc, id, Guid.Empty);

        /// <summary>Holds the document's warnings back while a change runs, and flushes them when it ends.</summary>
        internal sealed class LazyFailureGatekeeper : IDisposable
        {
            /// <summary>
            /// Meant for a using block: construction does nothing, and disposal flushes every
            /// pending warning of the document, including warnings posted before the block began.
            /// </summary>
            private readonly Document m_doc;

            internal LazyFailureGatekeeper(Document doc)
            {
                m_doc = doc;
            }

            /// <summary>
            /// A null document makes disposal do nothing.
            /// </summary>
            public void Dispose()
            {
                if (m_doc != null)
                    m_doc.FlushWarnings();
            }
        }
    }
}
