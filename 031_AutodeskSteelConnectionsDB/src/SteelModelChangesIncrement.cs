/*
 * Records one batch of steel-model edits as three GUID sets (erased, changed, new), plus captured
 * save descriptors per object and dynamic profile definitions, and moves that batch between the
 * live model, a flat byte buffer and other batches. Increments are built from id lists, from
 * another increment, from a SteelModelChanges record or from a buffer. AddChanges folds a later
 * increment into an earlier one, and CalculateInverseChanges records what AddInverseChanges must
 * do to undo that fold. For increments built from ids or a SteelModelChanges record,
 * ResolveChanges fills the object data that serialization and ApplyTo rely on. GetBinaryData and
 * SetFromBinaryData share one versioned layout, ApplyTo writes the batch into the Advance Steel
 * database, and Dispose releases the descriptors and profiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Connection;
using Autodesk.AdvanceSteel.ExternalDb;
using Autodesk.AdvanceSteel.Profiles;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Owns the descriptors and profiles it holds, which Dispose releases, so callers must dispose
    /// an increment once they no longer need its data.
    /// </summary>
    internal class SteelModelChangesIncrement : IDisposable
    {
        /// <summary>
        /// Format version written at the start of every buffer; SetFromBinaryData accepts buffers
        /// up to this version and changes how it reads buffers from versions 5 and 7.
        /// </summary>
        private static ushort nsVersion = 8;
        private Guid _incrementId = Guid.Empty;

        /// <summary>
        /// Kept by the copy constructor and restored from a buffer; every other constructor creates
        /// a fresh GUID.
        /// </summary>
        internal Guid Id { get { return _incrementId; } }
        /// <summary>
        /// These properties return the live sets, so callers that modify them change the increment
        /// itself.
        /// </summary>
        internal HashSet<Guid> ChangedItems { get { return _changedItems; } }
        internal HashSet<Guid> NewItems { get { return _newItems; } }
        internal HashSet<Guid> ErasedItems { get { return _erasedItems; } }

        // Specify changes. Example. If X is changed, then after the export the changed list will contain X and X' - where
        // X is the initial version of X, and X' is the updated version of X
        private HashSet<Guid> _changedItems;
        private HashSet<Guid> _newItems;
        private HashSet<Guid> _erasedItems;

        // Snapshots of the object data for the changed and new items
        private Dictionary<Guid, FilerObjectSaveDescriptor> _objectsData;
        // Collects new dynamic profiles
        private Dictionary<string, ProfileType> _profilesData;

        // constructors
        internal SteelModelChangesIncrement()
        {
            _incrementId = Guid.NewGuid();
            _changedItems = new HashSet<Guid>();
            _newItems = new HashSet<Guid>();
            _erasedItems = new HashSet<Guid>();
            _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();
            _profilesData = new Dictionary<string, ProfileType>();
        }
        internal SteelModelChangesIncrement(IEnumerable<Guid> newIds)
        {
            _incrementId = Guid.NewGuid();
            _changedItems = new HashSet<Guid>();
            _newItems = new HashSet<Guid>(newIds);
            _erasedItems = new HashSet<Guid>();
            _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();
            _profilesData = new Dictionary<string, ProfileType>();

            // Drops any empty GUID in the input, so it never becomes a new item that
            // ResolveChanges would try to look up.
            _newItems.Remove(Guid.Empty);
        }
        /// <summary>
        /// A null source yields an empty increment with a fresh id rather than an exception.
        /// </summary>
        internal SteelModelChangesIncrement(SteelModelChangesIncrement other)
        {
            if (other != null)
            {
                _incrementId = other._incrementId;
                _changedItems = new HashSet<Guid>(other._changedItems);
                _newItems = new HashSet<Guid>(other._newItems);
                _erasedItems = new HashSet<Guid>(other._erasedItems);
                _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>(other._objectsData);
                _profilesData = new Dictionary<string, ProfileType>(other._profilesData);
            }
            else
            {
                _incrementId = Guid.NewGuid();
                _changedItems = new HashSet<Guid>();
                _newItems = new HashSet<Guid>();
                _erasedItems = new HashSet<Guid>();
                _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();
                _profilesData = new Dictionary<string, ProfileType>();
            }
        }
        internal SteelModelChangesIncrement(SteelModelChanges emc)
        {
            _incrementId = Guid.NewGuid();

            // Normalize is called on the caller's object before its values are read, so building
            // the increment also changes emc.
            emc.Normalize();
            _changedItems = new HashSet<Guid>(emc.ChangedItems.Values);
            _newItems = new HashSet<Guid>(emc.NewItems.Values);
            _erasedItems = new HashSet<Guid>(emc.ErasedItems.Values);
            // Only ids come across from the change record; descriptors and profiles stay empty
            // until ResolveChanges captures them from the model.
            _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();
            _profilesData = new Dictionary<string, ProfileType>();
        }
        /// <summary>
        /// A null buffer yields an empty increment with a fresh id (see SetFromBinaryData).
        /// </summary>
        internal SteelModelChangesIncrement(byte[] buff)
        {
            SetFromBinaryData(buff);
        }

        /// <summary>
        /// Works out how to undo initialState.AddChanges(moreChanges), so it must be called before
        /// that fold, because it reads initialState's prior contents; a null initialState is
        /// treated as empty. Example: initial has A new and B changed, and moreChanges erases A, B
        /// and C, changes D and adds E. The fold drops A, moves B to erased, erases C, changes D
        /// and adds E, so the inverse is New2Add {A}, Erase2Changed {B}, Erase2Remove {C},
        /// Changed2Remove {D} and New2Remove {E}.
        /// </summary>
        internal static SteelModelChangesIncrementInverse CalculateInverseChanges(SteelModelChangesIncrement initialState, SteelModelChangesIncrement moreChanges)
        {
            SteelModelChangesIncrementInverse theInverseChanges = new SteelModelChangesIncrementInverse();

            // compute inverse changes
            foreach (Guid id in moreChanges._erasedItems)
            {
                // Mirrors the three branches of the erase loop in AddChanges: an erased new item
                // is restored as new, an erased changed item returns to changed, and anything else
                // is simply taken out of erased.
                if (initialState != null && initialState._newItems.Contains(id))
                    theInverseChanges.New2Add.Add(id);
                else if (initialState != null && initialState._changedItems.Contains(id))
                    theInverseChanges.Erase2Changed.Add(id);
                else
                {
                    theInverseChanges.Erase2Remove.Add(id);
                }
            }

            // The fold only adds a changed id when it was neither new nor changed before, so only
            // those ids need removing on undo.
            foreach (Guid id in moreChanges._changedItems)
            {
                if (initialState == null || !initialState._newItems.Contains(id))
                {
                    if (initialState == null || !initialState._changedItems.Contains(id))
                        theInverseChanges.Changed2Remove.Add(id);
                }
            }

            // Every id that moreChanges added is removed on undo, even one that initialState
            // already held as new.
            theInverseChanges.New2Remove.UnionWith(moreChanges._newItems);
            // The fold overwrites profiles and descriptors by key, so undo either puts back the
            // value initialState held for that key or deletes a key that initialState lacked.
            foreach (KeyValuePair<string, ProfileType> p in moreChanges._profilesData)
            {
                if (initialState != null && initialState._profilesData.ContainsKey(p.Key))
                    theInverseChanges.Profiles2Restore.Add(p.Key, initialState._profilesData[p.Key]);   // object modified and now restoring from initial state recorded
                else
                    theInverseChanges.Profiles2Remove.Add(p.Key);  // object that was not recorded before must be deleted
            }

            foreach (var kvp in moreChanges._objectsData)
            {
                if (initialState != null && initialState._objectsData.ContainsKey(kvp.Key))
                    theInverseChanges.FilerData2Restore.Add(kvp.Key, initialState._objectsData[kvp.Key]);   // object modified and now restoring from initial state recorded
                else
                    theInverseChanges.FilerData2Remove.Add(kvp.Key);  // object that was not recorded before must be deleted
            }

            return theInverseChanges;
        }
        /// <summary>
        /// Applies an inverse from CalculateInverseChanges to the increment the fold produced; each
        /// assertion checks that the increment is still in exactly that folded state, so the
        /// inverse must be applied before any further changes are merged.
        /// </summary>
        internal void AddInverseChanges(SteelModelChangesIncrementInverse moreChanges)
        {
            if (moreChanges != null)
            {
                foreach (var f in moreChanges.New2Remove)
                {
                    SCAssert.Assert(_newItems.Contains(f), "Logic error - undo operation potential failure");
                    _newItems.Remove(f);
                }
                foreach (var f in moreChanges.New2Add)
                {
                    SCAssert.Assert(!_newItems.Contains(f), "Logic error - undo operation potential failure");
                    _newItems.Add(f);
                }
                foreach (var f in moreChanges.Changed2Remove)
                {
                    SCAssert.Assert(_changedItems.Contains(f), "Logic error - undo operation potential failure");
                    _changedItems.Remove(f);
                }
                // An item that was changed before the fold and then erased moves back from erased
                // to changed; it must not already be in changed.
                foreach (var f in moreChanges.Erase2Changed)
                {
                    SCAssert.Assert(_erasedItems.Contains(f), "Logic error - undo operation potential failure");
                    SCAssert.Assert(!_changedItems.Contains(f), "Logic error - undo operation potential failure");
                    _erasedItems.Remove(f);
                    _changedItems.Add(f);
                }
                foreach (var f in moreChanges.Erase2Remove)
                {
                    SCAssert.Assert(_erasedItems.Contains(f), "Logic error - undo operation potential failure");
                    _erasedItems.Remove(f);
                }
                foreach (var f in moreChanges.Profiles2Remove)
                {
                    SCAssert.Assert(_profilesData.ContainsKey(f), "Logic error - undo operation potential failure");
                    _profilesData.Remove(f);
                }
                // Restore targets keys that the fold overwrote, so each one is expected to exist
                // already.
                foreach (var f in moreChanges.Profiles2Restore)
                {
                    SCAssert.Assert(_profilesData.ContainsKey(f.Key), "Logic error - undo operation potential failure");
                    _profilesData[f.Key] = f.Value;
                }
                foreach (var f in moreChanges.FilerData2Remove)
                {
                    SCAssert.Assert(_objectsData.ContainsKey(f), "Logic error - undo operation potential failure");
                    _objectsData.Remove(f);
                }
                foreach (var f in moreChanges.FilerData2Restore)
                {
                    SCAssert.Assert(_objectsData.ContainsKey(f.Key), "Logic error - undo operation potential failure");
                    _objectsData[f.Key] = f.Value;
                }
            }
        }

        /// <summary>
        /// Merges a later increment into this one. Example: X is new here and erased later, so it
        /// ends in neither set; Y is changed here and erased later, so it ends only in erased; Z is
        /// new here and changed later, so it stays only in new.
        /// </summary>
        internal void AddChanges(SteelModelChangesIncrement moreChanges)
        {
            if (moreChanges != null)
            {
                foreach (Guid id in moreChanges._erasedItems)
                {
                    // HashSet.Remove returns true only when the id was new in this increment; then
                    // the create and the erase cancel out and nothing is recorded.
                    if (!_newItems.Remove(id))
                    {
                        _changedItems.Remove(id);
                        _erasedItems.Add(id);
                    }
                }
                foreach (var id in moreChanges._changedItems)
                {
                    if (!_newItems.Contains(id))    // if not added - keep it added - otherwise the increment would not be valid for re-opening
                    {
                        if (_erasedItems.Contains(id))
                            SCAssert.Assert(false, "Logic error - object modified after being erased");  // this is not a valid situation anymore with structural connections
                        else
                            _changedItems.Add(id);
                    }
                }
                // Later new ids are added without checking whether they already sit in changed or
                // erased.
                _newItems.UnionWith(moreChanges._newItems);
                // Add profile data
                foreach (KeyValuePair<string, ProfileType> p in moreChanges._profilesData)
                {
                    // For the same key, the later increment's profile and descriptor replace the
                    // earlier ones.
                    _profilesData[p.Key] = p.Value;
                }
                foreach (var kvp in moreChanges._objectsData)
                {
                    _objectsData[kvp.Key] = kvp.Value;
                }
            }
        }
        internal void AddChanges(SteelModelChanges moreChanges)
        {
            // The converted record carries no descriptors or profiles, so only the three id sets
            // merge; the conversion also normalizes moreChanges.
            AddChanges(new SteelModelChangesIncrement(moreChanges));
        }

        /// <summary>
        /// Counts the header, the id sets, the descriptor sizes and the 4-byte profile count, but
        /// not the profile bytes themselves, which GetBinaryData adds after serializing them.
        /// Example: one erased, two changed, no new, no descriptors gives 2+16+12+48+4+4 = 86
        /// bytes.
        /// </summary>
        internal virtual int GetNumBytes()
        {
            int nsize = 0;

            // version
            nsize += 2;

            // id
            nsize += 16;

            // element ids are serialized as GUIDs (16 bytes)
            nsize += 3 * 4;     // 3 ints for the number of ids in each set
            nsize += _erasedItems.Count * 16;
            nsize += _changedItems.Count * 16;
            nsize += _newItems.Count * 16;

            // number of object data entries
            nsize += 4;
            // add data size for entries (objects AND dependencies in their props section that may not be handled directly)
            foreach (var od in _objectsData.Values)
            {
                nsize += od.GetNumBytes();
            }
            // size of dynamic profile data
            nsize += 4;
            return nsize;
        }

        /// <summary>
        /// Looks only at the id sets; descriptors or profiles alone do not count as changes.
        /// </summary>
        internal bool AnyChanges()
        {
            return (_erasedItems.Count > 0 || _changedItems.Count > 0 || _newItems.Count > 0);
        }
        /// <summary>
        /// Returns null when all three id sets are empty, even if descriptors or profiles are held;
        /// such a buffer reads back as an empty increment with a fresh id.
        /// </summary>
        internal virtual byte[] GetBinaryData()
        {
            byte[] data = null;

            if (AnyChanges())
            {
                int nsize = GetNumBytes();

                // Profiles are written to a temporary stream first, because their total length is
                // only known once they are serialized and the output array must be sized exactly.
                MemoryStream msp = new MemoryStream();
                foreach (ProfileType pi in _profilesData.Values)
                {
                    pi.SaveTo(msp);
                }
                // GetBuffer can return an array longer than the data written, so only the first
                // lsp bytes, the stream position, are copied at the end.
                byte[] pdata = msp.GetBuffer();
                long lsp = msp.Position;
                SCAssert.Assert(lsp < Int32.MaxValue, "Writing too much data");
                nsize += (int)lsp;

                data = new byte[nsize];
                // A MemoryStream over a fixed array cannot grow, so the size computed above must
                // match the writes below exactly, and the write order must match the read order in
                // SetFromBinaryData.
                MemoryStream ms = new MemoryStream(data, true);

                // version
                ms.Write(BitConverter.GetBytes(nsVersion), 0, 2);

                // id
                byte[] buid = _incrementId.ToByteArray();
                ms.Write(buid, 0, 16);

                // erasedIds
                ms.Write(BitConverter.GetBytes(_erasedItems.Count), 0, 4);
                foreach (Guid uid in _erasedItems)
                {
                    ms.Write(uid.ToByteArray(), 0, 16);
                }

                // changedIds
                ms.Write(BitConverter.GetBytes(_changedItems.Count), 0, 4);
                foreach (Guid uid in _changedItems)
                {
                    ms.Write(uid.ToByteArray(), 0, 16);
                }

                // newIds
                ms.Write(BitConverter.GetBytes(_newItems.Count), 0, 4);
                foreach (Guid uid in _newItems)
                {
                    ms.Write(uid.ToByteArray(), 0, 16);
                }

                // Each descriptor writes its own length-determined record; the reader relies on
                // the bytesRead that LoadFrom reports to find the next section.
                ms.Write(BitConverter.GetBytes(_objectsData.Count), 0, 4);
                foreach (var od in _objectsData.Values)
                {
                    od.SaveTo(ms);
                }

                // number of dynamic profiles
                ms.Write(BitConverter.GetBytes(_profilesData.Count), 0, 4);

                // The profile count precedes the profile bytes, matching the version 6 and later
                // read path.
                ms.Write(pdata, 0, (int)lsp);
            }

            return data;
        }
        /// <summary>
        /// Rebuilds every collection from a buffer. Fixed-size fields are read directly at the
        /// offset nbuffIndex, while descriptors and profiles are read through a stream positioned
        /// at that offset, and the offset is advanced by each reported byte count.
        /// </summary>
        internal void SetFromBinaryData(byte[] buff)
        {
            _changedItems = new HashSet<Guid>();
            _newItems = new HashSet<Guid>();
            _erasedItems = new HashSet<Guid>();
            _profilesData = new Dictionary<string, ProfileType>();

            if ((null != buff))
            {
                int nbuffIndex = 0;

                // version check
                ushort uVersForBuffer = BitConverter.ToUInt16(buff, nbuffIndex);
                nbuffIndex += 2;
                // Older buffers are accepted and branched on below; a buffer newer than nsVersion
                // only triggers the assertion.
                SCAssert.Assert(uVersForBuffer <= nsVersion, "Bad model increment version");

                // id
                byte[] uidbuff = new byte[16];
                Array.Copy(buff, nbuffIndex, uidbuff, 0, 16);
                nbuffIndex += 16;
                _incrementId = new Guid(uidbuff);

                // Each id section is a 4-byte count followed by that many 16-byte GUIDs, in the
                // order erased, changed, new.
                int n = BitConverter.ToInt32(buff, nbuffIndex);
                nbuffIndex += 4;
                for (int i = 0; i < n; i++)
                {
                    Array.Copy(buff, nbuffIndex, uidbuff, 0, 16);
                    nbuffIndex += 16;
                    _erasedItems.Add(new Guid(uidbuff));
                }
                int nc = BitConverter.ToInt32(buff, nbuffIndex);
                nbuffIndex += 4;
                for (int i = 0; i < nc; i++)
                {
                    Array.Copy(buff, nbuffIndex, uidbuff, 0, 16);
                    nbuffIndex += 16;
                    _changedItems.Add(new Guid(uidbuff));
                }
                int nni = BitConverter.ToInt32(buff, nbuffIndex);
                nbuffIndex += 4;
                for (int i = 0; i < nni; i++)
                {
                    Array.Copy(buff, nbuffIndex, uidbuff, 0, 16);
                    nbuffIndex += 16;
                    _newItems.Add(new Guid(uidbuff));
                }
                int nod = BitConverter.ToInt32(buff, nbuffIndex);
                nbuffIndex += 4;
                // A read-only stream over the same array, positioned at the current offset, so
                // descriptor LoadFrom calls continue where the manual reads stopped.
                MemoryStream ms = new MemoryStream(buff, false);
                ms.Position = nbuffIndex;
                _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>(nod);
                for (int i = 0; i < nod; i++)
                {
                    FilerObjectSaveDescriptor od = new FilerObjectSaveDescriptor();

                    int bytesRead = 0;
                    bool bOk = od.LoadFrom(ms, out bytesRead);
                    SCAssert.Assert(bOk, "Error reading filer object data");
                    // Adding bytesRead keeps the manual offset in step with the stream position
                    // for the BitConverter read that follows.
                    nbuffIndex += bytesRead;

                    // Descriptors are keyed by their own Id, and Dictionary.Add throws if two
                    // records carry the same Id.
                    _objectsData.Add(od.Id, od);
                }
                // Buffers of version 5 or lower end after the descriptors, with no profile count
                // at all.
                if (uVersForBuffer > 5)     // dynamic profile storage added in version-6
                {
                    int nop = BitConverter.ToInt32(buff, nbuffIndex);
                    nbuffIndex += 4;
                    // The count was read with BitConverter, which does not move the stream, so the
                    // stream is resynchronized past it before the profiles are read.
                    ms.Position = nbuffIndex;

                    for (int i = 0; i < nop; i++)
                    {
                        int bytesRead = 0;
                        ProfileType thePi = ProfileType.LoadFrom(ms, out bytesRead);
                        nbuffIndex += bytesRead;
                        if (null != thePi)
                            _profilesData.Add(thePi.InternalName, thePi);
                        else
                            SCAssert.Assert(false, "Error building AS (dynamic) profile");
                    }
                }
                // Only version 7 buffers may carry 16 extra trailing bytes, and they are skipped
                // only when at least 16 bytes remain.
                if ((uVersForBuffer < 8) && uVersForBuffer > 6)  // added m_PropertySetId and a placeholder member -> <requires format change> also now using Guid instead of byte[]
                {
                    // we do not store these messy index ids anymore
                    if (buff.Length > nbuffIndex && (buff.Length - nbuffIndex) > 15)
                    {
                        nbuffIndex += 16;   // assuming it is only empty - for older versions - the odds that this actually captures the guid + there are still bytes are pretty small
                    }
                }
                // The offset must land exactly on the buffer end; any mismatch between the
                // reported byte counts and the real layout surfaces here.
                SCAssert.Assert(buff.Length == nbuffIndex, "Error reading increment");
            }
            else
            {
                // Null input leaves an empty increment with a fresh id and an empty descriptor
                // map.
                _incrementId = Guid.NewGuid();
                _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();
            }
        }

        // Resolve dependencies and store obj data
        internal void ResolveChanges(Document doc, bool bAutoResolveDependencies = false)
        {
            // Each call discards any descriptors loaded from a buffer or merged in and recaptures
            // them from the live model.
            _objectsData = new Dictionary<Guid, FilerObjectSaveDescriptor>();    // only used for high level code. Should (will) not be persistent

            SteelAttDocument sdoc = SteelModelManager.Instance.GetAttachments(doc);
            if (null != sdoc)
            {
                // Reads the model inside a read-only Revit transaction that is scoped to the
                // lookups below.
                using (new FabricationReadOnlyTransaction(doc))     // Revit api transaction not fab
                {
                    RvtExtLink rel = sdoc.RevitLink;
                    if (null != rel)
                    {
                        // With auto-resolution off, dependencies stays null and GetObjectData
                        // never calls the helpers, which would add to it.
                        HashSet<Guid> dependencies = null;
                        if (bAutoResolveDependencies)
                            dependencies = new HashSet<Guid>();

                        // Changed items are captured first, and they are expected to yield no
                        // dependencies.
                        foreach (Guid uid in _changedItems)
                        {
                            GetObjectData(uid, rel, dependencies);
                        }
                        // Each changed id must produce exactly one descriptor; a missing handle, a
                        // missing object or an extra dependency descriptor breaks this count.
                        SCAssert.Assert(_changedItems.Count == _objectsData.Count, "Changed items were not properly resolved");

                        if (null != dependencies)
                            SCAssert.Assert(dependencies.Count == 0, "Dependencies acquired for changed objects could lead to problems");

                        foreach (Guid uid in _newItems)
                        {
                            GetObjectData(uid, rel, dependencies);
                        }
                        // Objects that new items depend on, such as parameter sets, rules and
                        // connections, become new items themselves, so they are created together
                        // on apply.
                        if (null != dependencies)
                            _newItems.UnionWith(dependencies);

                        // After the union each new or changed id has one descriptor; an id in both
                        // sets, or one that could not be resolved, breaks the count.
                        SCAssert.Assert(_newItems.Count + _changedItems.Count == _objectsData.Count, "New items were not properly resolved");

                        // The early return means the assertion below fires only when the document
                        // has no Revit link.
                        return;
                    }
                    SCAssert.Assert(false, "Cannot get rvt id - we may fail to sync this change later");
                }
            }
        }

        /// <summary>
        /// Captures a rule parameter set as a dependency unless it is already new, changed or
        /// captured.
        /// </summary>
        private void GetRuleParameterSetData(RuleParameterSet rps, RvtExtLink rel, HashSet<Guid> dependencies)
        {
            // one item
            Guid uid = rps.GetUniqueId();

            // Checking _objectsData also stops repeat visits during the connection walk, because
            // each descriptor is stored before its children are visited.
            if (_newItems.Contains(uid) || _changedItems.Contains(uid) || _objectsData.ContainsKey(uid))
            {
                // already have it
            }
            else
            {
                SCAssert.Assert(Guid.Empty != uid, "Rule parameter set has bad uid");
                SCAssert.Assert(!_erasedItems.Contains(uid), "Object depends on deleted rule parameter set");

                FilerObjectSaveDescriptor fosd = new FilerObjectSaveDescriptor(rps, rel.ExtUidDictionary);
                _objectsData[uid] = fosd;
                dependencies.Add(uid);
            }

        }

        /// <summary>
        /// A null rule is skipped, since passive objects may have none.
        /// </summary>
        private void GetConstructionRuleData(ConstructionRule cr, RvtExtLink rel, HashSet<Guid> dependencies)
        {
            // one item
            if (null != cr)
            {
                Guid uid = cr.GetUniqueId();

                if (_newItems.Contains(uid) || _changedItems.Contains(uid) || _objectsData.ContainsKey(uid))
                {
                    // already have it
                }
                else
                {
                    SCAssert.Assert(Guid.Empty != uid, "Construction rule has bad uid");
                    SCAssert.Assert(!_erasedItems.Contains(uid), "Object depends on deleted construction rule");

                    FilerObjectSaveDescriptor fosd = new FilerObjectSaveDescriptor(cr, rel.ExtUidDictionary);
                    SCAssert.Assert(Guid.Empty != fosd.Id, "Incorrect object data acquired for work-sharing");
                    _objectsData[uid] = fosd;
                    dependencies.Add(uid);
                }
            }
        }

        /// <summary>
        /// Stores the passive object first, then pulls in its parameter set and construction rule.
        /// </summary>
        private void GetPassConObjData(PassiveConstructionObject pco, RvtExtLink rel, HashSet<Guid> dependencies)
        {
            // one item
            Guid uid = pco.GetUniqueId();

            if (_newItems.Contains(uid) || _changedItems.Contains(uid) || _objectsData.ContainsKey(uid))
            {
                // already acquired
            }
            else
            {
                SCAssert.Assert(Guid.Empty != uid, "Pass conn obj has bad uid");
                SCAssert.Assert(!_erasedItems.Contains(uid), "Object depends on deleted passive construction object");

                FilerObjectSaveDescriptor fosd = new FilerObjectSaveDescriptor(pco, rel.ExtUidDictionary);
                _objectsData[uid] = fosd;
                dependencies.Add(uid);

                // make sure parameters and rules are acquired..
                GetRuleParameterSetData(pco.ParameterSet, rel, dependencies);
                GetConstructionRuleData(pco.Rule, rel, dependencies);
            }
        }

        /// <summary>
        /// Stores the connection, then walks every driven passive object in index order 0 to
        /// NumberOfDrivenConObj-1, skipping null slots; each one in turn pulls its parameter set
        /// and rule.
        /// </summary>
        private void GetConnectionData(Connection conn, RvtExtLink rel, HashSet<Guid> dependencies)
        {
            // one item
            Guid uid = conn.GetUniqueId();

            if (_newItems.Contains(uid) || _changedItems.Contains(uid) || _objectsData.ContainsKey(uid))
            {
                // already acquired
            }
            else
            {
                SCAssert.Assert(Guid.Empty != uid, "Rule parameter set has bad uid");
                SCAssert.Assert(!_erasedItems.Contains(uid), "Object depends on deleted connection");

                FilerObjectSaveDescriptor fosd = new FilerObjectSaveDescriptor(conn, rel.ExtUidDictionary);
                _objectsData[uid] = fosd;
                dependencies.Add(uid);

                // call for pco
                int nDriven = conn.NumberOfDrivenConObj;
                for (int i = 0; i < nDriven; i++)
                {
                    PassiveConstructionObject pco = conn.GetDrivenConObj(i);
                    if (null != pco)
                        GetPassConObjData(pco, rel, dependencies);
                }
            }
        }

        /// <summary>
        /// Turns a GUID into an external handle through the link, loads the filer object and stores
        /// its descriptor; a blank handle only asserts, and a handle with no object stores nothing,
        /// which the counts in ResolveChanges then catch.
        /// </summary>
        private void GetObjectData(Guid uid, RvtExtLink rel, HashSet<Guid> dependencies)
        {
            // their param set dependencies, etc...
            string objHandle = rel.GetExtHandle(uid);
            if (!string.IsNullOrWhiteSpace(objHandle))
            {
                FilerObject fo = FilerObject.GetFilerObjectByHandle(objHandle);
                if (null != fo)
                {
                    FilerObjectSaveDescriptor fosd = new FilerObjectSaveDescriptor(fo, rel.ExtUidDictionary);
                    _objectsData[uid] = fosd;

                    // Add data for dynamic profiles
                    Beam ibeam = fo as Beam;
                    if (null != ibeam)
                    {
                        ProfileType pi = ibeam.GetProfType();
                        // Only dynamic profiles are recorded, and the first one captured for each
                        // internal name is kept.
                        if (pi.IsDynamic)
                        {
                            string intName = pi.InternalName;
                            if (!_profilesData.ContainsKey(intName))
                                _profilesData.Add(intName, pi);
                        }
                    }
                    // The dependency walk: a passive object pulls its parameter set and rule, and
                    // an atomic element pulls its connection along with everything the connection
                    // drives.
                    if (null != dependencies)
                    {
                        // handle dependencies
                        ConstructionElement ce = fo as ConstructionElement;
                        if (null != ce)
                        {
                            PassiveConstructionObject pco = ce as PassiveConstructionObject;
                            if (null != pco)
                            {
                                // get param set for pco
                                GetRuleParameterSetData(pco.ParameterSet, rel, dependencies);
                                // get construction rule
                                GetConstructionRuleData(pco.Rule, rel, dependencies);
                            }
                            else
                            {
                                AtomicElement ae = ce as AtomicElement;
                                if (null != ae)
                                {
                                    // this might be a connection?
                                    Connection cc = ae.GetConnection();
                                    if (null != cc)
                                    {
                                        // get all params in connection
                                        GetConnectionData(cc, rel, dependencies);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                SCAssert.Assert(false, "Work-sharing: object data is missing");
            }
        }

        /// <summary>
        /// Applies the increment in a fixed order within one model proxy: register profiles, delete
        /// erased objects, add new objects, then update changed ones; asDict maps each GUID to a
        /// database handle.
        /// </summary>
        private void ApplyImpl(UidDictionary asDict)
        {
            bool bRegenNeeded = false;

            // 1. register dynamic profiles
            foreach (ProfileType pi in _profilesData.Values)
            {
                // Profiles are registered before any object is added or updated in step 3.
                ProfilesManager.RegisterDynamic(pi);
            }

            // 2. delete the erased items
            foreach (Guid uid in _erasedItems)
            {
                string sHandle = asDict.GetHandle(uid);
                if (!string.IsNullOrWhiteSpace(sHandle))
                {
                    FilerObject fo = FilerObject.GetFilerObjectByHandle(sHandle);
                    if (null != fo)
                    {
                        // SkipEraseEnvironment is set only for this deletion, and its prior value
                        // is restored afterwards.
                        bool b = fo.SkipEraseEnvironment;
                        fo.SkipEraseEnvironment = true;
                        fo.DelFromDb();
                        fo.SkipEraseEnvironment = b;
                        bRegenNeeded = true;
                    }
                }
                else
                {
                    SCAssert.Assert(false, "Failed to erase needed object");
                }
            }

            // 3. update the changed/new items
            using (ASModelProxy modelProxy = new ASModelProxy(asDict))
            {
                // New objects are added before changed ones are updated; ids with no descriptor
                // only assert and are left out, and a null descriptor map after disposal skips
                // both steps.
                if (_newItems.Count > 0 && null != _objectsData)
                {
                    List<FilerObjectSaveDescriptor> objsdc = new List<FilerObjectSaveDescriptor>(_objectsData.Count);
                    foreach (Guid uid in _newItems)
                    {
                        FilerObjectSaveDescriptor objsd = null;
                        if (_objectsData.TryGetValue(uid, out objsd))
                        {
                            objsdc.Add(objsd);
                        }
                        else
                        {
                            SCAssert.Assert(false, "Cannot add new object - object data is missing");
                        }
                    }
                    modelProxy.AddNewObjects(objsdc);
                }
                if (_changedItems.Count > 0 && null != _objectsData)
                {
                    List<FilerObjectSaveDescriptor> objsdc = new List<FilerObjectSaveDescriptor>(_objectsData.Count);
                    foreach (Guid uid in _changedItems)
                    {
                        FilerObjectSaveDescriptor objsd = null;
                        if (_objectsData.TryGetValue(uid, out objsd))
                        {
                            objsdc.Add(objsd);
                        }
                        else
                        {
                            SCAssert.Assert(false, "Cannot apply change - object data is missing");
                        }
                    }
                    modelProxy.UpdateObjects(objsdc);
                }
            }

            // Only deletions mark the dictionary dirty; additions and updates alone do not.
            if (bRegenNeeded)
                asDict.SetDirty();
        }
        /// <summary>
        /// Does nothing when there are no id changes or when the attachments, database or
        /// dictionary is missing, and it returns true on every path.
        /// </summary>
        internal bool ApplyTo(SteelAttDocument attachments)
        {
            bool bSuccess = true;

            if (AnyChanges())
            {
                if (null != attachments)
                {
                    if (null != attachments.Db)
                    {
                        UidDictionary curDict = attachments.Db.getUidDictionary();
                        if (null != curDict)
                        {
                            // if there is a write transaction started, it should happen in an existing fab transaction
                            // then not use another GetASLowLevelModelAccess
                            if (FabricationOnlyTransaction.IsWriteTransactionStarted(attachments.RvtDoc))
                            {
                                // An open write transaction is joined here, and it is then the
                                // caller's job to commit.
                                ApplyImpl(curDict);
                            }
                            else
                            {
                                // it should happen in our own transaction
                                using (AdvanceSteel.DocumentManagement.DocumentAccess docAcc = SteelModelManager.Instance.GetASLowLevelModelAccess(attachments, false, false))
                                {
                                    // Commit runs only when ApplyImpl returns; if it throws, the
                                    // access object is disposed without committing.
                                    ApplyImpl(curDict);
                                    docAcc.Commit();
                                }
                            }
                        }
                    }
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Maps only the changed GUIDs to Revit element ids and drops the unmapped ones; new and
        /// erased items are not included. Returns null when there are no changes or no attachments,
        /// and may return an empty set.
        /// </summary>
        public HashSet<ElementId> GetElementsToRedraw(Document doc)
        {
            if (!AnyChanges())
                return null;

            SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);
            if (null == attachments)
                return null;

            HashSet<ElementId> aSet = new HashSet<ElementId>();
            if (_changedItems.Count > 0)
            {
                foreach (Guid uid in _changedItems)
                {
                    ElementId eid = attachments.RevitLink.GetRevitId(uid);
                    if (eid != ElementId.InvalidElementId)
                        aSet.Add(eid);
                }
            }
            // there is something to do
            return aSet;
        }

        /// <summary>
        /// Returns null when all sets are empty, otherwise the live changed set, which may be empty
        /// when only new or erased items exist.
        /// </summary>
        public HashSet<Guid> GetChangedItemsGuids()
        {
            if (!AnyChanges())
                return null;

            return _changedItems;
        }

        #region IDisposable Support
        private bool disposedValue = false;
        /// <summary>
        /// With disposing true, releases every descriptor and profile; the finalizer path only
        /// drops references. Afterwards every collection is null, so other members cannot be used.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if(null != _objectsData)
                    {
                        foreach(var od in _objectsData.Values)
                        {
                            od.Dispose();
                        }
                    }
                    if (null != _profilesData)
                    {
                        foreach(var pi in _profilesData.Values)
                        {
                            pi.Dispose();
                        }
                    }
                }
                
                // The fields are nulled on both paths, so a second call does nothing because of
                // the disposedValue flag.
                _objectsData = null;
                _profilesData = null;
                _changedItems = null;
                _newItems = null;
                _erasedItems = null;

                disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizer path: it runs only when Dispose was never called, and it does not touch the
        /// descriptors or profiles.
        /// </summary>
        ~SteelModelChangesIncrement()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because every resource has already been released above.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
