using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.Revit.DB.Steel;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.SteelConnectionsDB.Tasks;
using Autodesk.SteelConnectionsDB.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Helper class for starting a transaction that does not generate a Revit undo entry.
    /// </summary>
    public class FabricationOnlyTransaction: IDisposable
    {
        internal delegate void OnAttachmentModified(SteelAttDocument sad);
        internal delegate void ValidateChanges(SteelModelChanges smc);

        internal bool IsReadOnly  // SC - IsFabricationOperationInProgress - not sure this is fabrication - could be an enabler transaction
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        bool _isFinished = true;
        internal bool IsFinished // Used by tasks - not sure
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        internal bool AskRevit2UpdateGraphics
        {
            get { return _bAskRevit2UpdateGraphics; }
            set { _bAskRevit2UpdateGraphics = value; }
        }

        internal bool AllowASChangesPropagation
        {
            get { return _allowASChangesPropagation; }
            set { _allowASChangesPropagation = value; }
        }

        bool _allowASChangesPropagation = true;

        internal Dictionary<Guid, SteelElementGeometryHistoryData> _HistoryData;
        internal ValidateChanges _validator;

        internal void SetHistoryData(IList<SteelElementGeometryHistoryData> data)
        {
            _HistoryData = new Dictionary<Guid, SteelElementGeometryHistoryData>();

            foreach (SteelElementGeometryHistoryData d in data)
            {
                _HistoryData.Add(d.GetGuid(), d);
            }
        }

        bool _isReadOnly = true;  // SC - FabricationOperationStarted - not sure this is
        bool _bAskRevit2UpdateGraphics = true; // SC - whether or not to request revit to update graphics when this transaction ends
                                               //                           we could send a request ourselves, but we are not supposed to need to do that
                                               //                           revit should update whenever it feels like it
        SteelAttDocument _attachments;  // SC - FabricationDocument - not sure this is fabrication - could be used by enablers
        DocumentAccess _da;
        IASTask _task;

        internal IDictionary<Guid, Guid> OldNewObjectsDictionary // used to pass it to the graphics and subelements serializers to adapt them using the dictionary
        {
            set { _oldNewUidDictionary = value; }
        }

        IDictionary<Guid, Guid> _oldNewUidDictionary;

        // SC - "fabric" - call fabrication transaction (used to call "fabric" - call fabrication - fabrication task - as a verb)
        internal FabricationOnlyTransaction(Autodesk.Revit.DB.Document doc, IASTask task, bool bAllowASChangesPropagation = true)
        {
            // Starts out finished so that if no model document is attached, Commit,
            // CancelTransaction and Dispose do nothing; it is cleared only once a document access
            // is opened.
            _isFinished = true;  // not true yet, it means the transaction was finished
            _bAskRevit2UpdateGraphics = true; // update revit at the end
            _allowASChangesPropagation = bAllowASChangesPropagation;
            _isReadOnly = false;
            _task = task;

            // Ensures an attached model exists before reading the attachments; a failure is only
            // asserted, so the attachments may still come back null and the transaction then stays
            // finished.
            bool bCreated = SteelModelManager.Instance.CreateAttachedModel(doc);
            SCAssert.Assert(bCreated, "Cannot add fabrication information");

            SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);

            if (attachments != null)
            {
                // A task-driven transaction must be the only one on the document, so any existing
                // transaction info, read-only or not, is rejected rather than nested.
                SteelAttDocument.TransactionInfo ti = attachments.TransInfo;

                // if transinfo != null it means that another transaction has already been started separately from this one (not a nested one)
                if (ti != null)
                {
                    SCAssert.Assert(false, "Illegal nesting of fabrication transactions");

                    throw new System.InvalidOperationException("cannot start a fabrication transaction while another one is already started");
                }

                Document asDoc = attachments.ASDoc;

                if (asDoc != null)
                {
                    _isFinished = false;
                    _attachments = attachments;

                    // Task transactions are always read-write with a nesting count of one, and the
                    // undo start is always marked so that Commit or CancelTransaction can close or
                    // roll it back.
                    attachments.TransInfo = new SteelAttDocument.TransactionInfo { ReadOnly = _isReadOnly, Embedded = 1 };
                    // for asynchronous, the transaction is always one on its own, it can't be nested in one another
                    // we don't apply a new transaction, so set the ti to not readonly always

                    bool bSuccess = SteelDwgServices.Instance.Enabler.MarkUndoStart(attachments.Db.CADDatabase); // tell the app we're sarting a transaction

                    SCAssert.Assert(bSuccess, "Mark undo start failed");

                    // The document access is created last, after the transaction info and undo
                    // mark, so a throw before this point leaves no access to release.
                    _da = new DocumentAccess(asDoc, _isReadOnly, _allowASChangesPropagation);
                }
            }
        }

        internal FabricationOnlyTransaction(Autodesk.Revit.DB.Document doc, bool isReadOnly, bool bAskRevit2UpdateGraphics, bool bAllowASChangesPropagation = true)
        {
            _isFinished = true;
            _isReadOnly = isReadOnly;
            _bAskRevit2UpdateGraphics = bAskRevit2UpdateGraphics;
            _allowASChangesPropagation = bAllowASChangesPropagation;

            bool bCreated = SteelModelManager.Instance.CreateAttachedModel(doc);
            SCAssert.Assert(bCreated, "Cannot add fabrication information");

            SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(doc);

            if (attachments != null)
            {
                SteelAttDocument.TransactionInfo ti = attachments.TransInfo;

                // is we want a read write transaction, but one is already set, error
                if (ti != null)
                {
                    // Only read-only transactions may nest; each one bumps the shared count and
                    // reuses the outer transaction info instead of replacing it.
                    if (_isReadOnly)
                    {
                        // it's some read only action nested - no problem here - the attachments.TransInfo.ReadOnly flag must have been set to true
                        // in the top level transaction (anyway this cannot happen here, with read only transactions nested)
                        ti.Embedded++;
                    }
                    else
                    {
                        SCAssert.Assert(false, "Illegal nesting of fabrication transactions");

                        throw new System.InvalidOperationException("cannot start a fabrication transaction while another one is already started");
                    }

                }

                // A write transaction cannot run while asynchronous tasks are queued, because
                // their changes would be mixed into this transaction's undo mark.
                if (!_isReadOnly) // if we want readwrite access, check if we are not starting on top of some asynchronous tasks that are currently executed
                {
                    TasksQueue tq = attachments.Tasks;
                    if(tq != null && tq.Any())
                    {
                        SCAssert.Assert(false, "Illegal start of fabrication transaction while fabrication tasks are executting");
                        throw new System.InvalidOperationException("cannot start a fabrication transaction while asynchronous fabrication tasks are queued for execution");
                    }
                }

                Document asDoc = attachments.ASDoc;

                if (asDoc != null)
                {
                    _isFinished = false;
                    _attachments = attachments;

                    // When nested, the outer transaction info is kept, so its ReadOnly flag still
                    // describes the outermost transaction.
                    if (ti == null)
                    {
                        attachments.TransInfo = new SteelAttDocument.TransactionInfo { ReadOnly = _isReadOnly, Embedded = 1 };
                    }

                    // Read-only transactions set no undo mark, so on commit or cancel they discard
                    // their access without any undo end or undo step.
                    if(!_isReadOnly) // read only started on top of a fabrication operation (like highlight or visibility change)
                    {
                        bool bSuccess = SteelDwgServices.Instance.Enabler.MarkUndoStart(attachments.Db.CADDatabase); // tell the app we're sarting a transaction

                        SCAssert.Assert(bSuccess, "Mark undo start failed");
                    }

                    _da = new DocumentAccess(asDoc, _isReadOnly, _allowASChangesPropagation);
                }
            }
        }

        /// <summary>
        /// Discards all changes made through the document access. It runs at most once per
        /// transaction and is what Dispose calls, so it is a no-op after a successful Commit.
        /// </summary>
        public virtual void CancelTransaction()
        {
            if (!_isFinished)
            {
                _isFinished = true;

                if (_da != null)
                {
                    // On a throw the access is still disposed and cleared before rethrowing, so a
                    // later Dispose will not touch it again; the transaction is already marked
                    // finished.
                    try
                    {
                        _da.DiscardAllChanges();
                    }
                    catch (System.Exception)
                    {
                        try
                        {
                            _da.Dispose();
                        }
                        finally
                        {
                            _da = null;
                            releaseTransaction(true);
                        }
                        throw;
                    }

                    _da.Dispose();
                    _da = null;
                }
                else
                {
                    SCAssert.Assert(false, "How can we have an invalid document access inside a valid transaction?");
                }

                if (_attachments != null)
                {
                    SteelAttDocument.TransactionInfo ti = _attachments.TransInfo;

                    if (ti != null)
                    {
                        // The last transaction to close clears the info so that a new top-level
                        // transaction can start; inner ones only decrement the count.
                        if (ti.Embedded == 1)
                        {
                            _attachments.TransInfo = null;
                        }
                        else
                        {
                            ti.Embedded--;

                            SCAssert.Assert(_isReadOnly, "Unexpected nested write transaction");
                        }
                    }
                    else
                    {
                        SCAssert.Assert(false, "Missing transaction information on cancel");
                    }

                    // clear any pending change before closing the open transaction and triggering events
                    SteelDwgServices.Instance.Changes.ClearChanges(_attachments.ExtModelId);

                    if (!_isReadOnly && _attachments.Db != null)
                    {
                        Autodesk.AdvanceSteel.CADLink.Database.Database asDb = _attachments.Db.CADDatabase;

                        if (asDb != null)
                        {
                            // Ends the undo mark opened at start and then undoes that one step,
                            // rolling the CAD database back to its state when the transaction
                            // began.
                            bool bSuccess = SteelDwgServices.Instance.Enabler.MarkUndoEnd(asDb);
                            bSuccess = SteelDwgServices.Instance.Enabler.Undo(asDb, 1);
                        }
                    }
                }

                _isFinished = true;
            }
        }

        /// <summary>
        /// True only while the outermost open transaction on the document is read-write; false when
        /// no attachments or no transaction exist.
        /// </summary>
        public static bool IsWriteTransactionStarted(Autodesk.Revit.DB.Document doc)
        {
            bool bWriteTransactionStarted = false;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);

            if (att != null)
            {
                SteelAttDocument.TransactionInfo ti = att.TransInfo;

                if (ti != null)
                {
                    bWriteTransactionStarted = !ti.ReadOnly;
                }
            }

            return bWriteTransactionStarted;
        }

        internal static event OnAttachmentModified AttachmentsModified;

        public virtual void Commit()
        {
            Commit(null);
        }

        /// <summary>
        /// Commits the document access, or discards it for read-only transactions. For write
        /// transactions it then records an undo item, merges outside changes, runs the validator,
        /// refreshes Revit graphics and subelement maps, and closes the undo mark. The smc argument
        /// may be null and is then replaced by an empty change set.
        /// </summary>
        internal void Commit(SteelModelChanges smc)
        {
            if (!_isFinished)
            {
                _isFinished = true;

                if (_da != null)
                {
                    try
                    {
                        if (_isReadOnly)
                        {
                            _da.DiscardAllChanges();
                        }
                        else
                        {
                            _da.Commit();
                        }
                    }
                    catch (System.Exception)
                    {
                        try
                        {
                            _da.Dispose();
                        }
                        finally
                        {
                            _da = null;
                            releaseTransaction(false);
                        }
                        throw;
                    }

                    _da.Dispose();
                    _da = null;
                }
                else
                {
                    SCAssert.Assert(false, "How can we have an invalid document access inside a valid transaction?");
                }

                if (_attachments != null)
                {
                    SteelAttDocument.TransactionInfo ti = _attachments.TransInfo;

                    if (ti != null)
                    {
                        if (ti.Embedded == 1)
                        {
                            _attachments.TransInfo = null;
                        }
                        else
                        {
                            ti.Embedded--;

                            SCAssert.Assert(_isReadOnly, "Unexpected nested write transaction");
                        }
                    }
                    else
                    {
                        SCAssert.Assert(false, "Missing transaction information on dispose");
                    }

                    if (!_isReadOnly)
                    {
                        Guid undoId = Guid.Empty;

                        // No undo item is created while a document is opening or for task
                        // transactions; undoId then stays empty and HandleModelChanges runs only
                        // during an upgrade.
                        if (!SteelModelSyncState.DuringOpen && _task == null) // don't create undo items if we are just setting up the document
                        {
                            // We need to pin down the Guids of the original and cloned elements
                            undoId = _attachments.GetUndoInfo().GetUndoItemIdForSteelElementsSyncChanges();

                            if (Guid.Empty == undoId)
                            {
                                SCAssert.Assert(false, "Why do we get invalid uid for Undo here");
                            }
                            else
                            {
                                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().CreateSteelElementsUndoItem(_attachments.RvtDoc, undoId);
                            }
                        }

                        if(smc == null)
                        {
                            smc = new SteelModelChanges();
                        }

                        // 1. Integrate changes from external sources in the current changes
                        ChangesFromExt changesFromExt = SteelDwgServices.Instance.Changes;

                        // Outside changes are merged into smc before the validator runs so the
                        // validator sees the full set of changes.
                        if (changesFromExt.AnyChanges(_attachments.ExtModelId))
                        {
                            SteelModelChanges smcExt = changesFromExt.GetChanges(_attachments.ExtModelId);

                            if(smcExt != null)
                            {
                                smc.SetFrom(smcExt);
                            }
                        }

                        if (_validator != null)
                        {
                            _validator(smc);

                            // apply changes from scheduler after calling the validator, because the validator might create another association op
                            if (changesFromExt.AnyChanges(_attachments.ExtModelId))
                            {
                                SteelModelChanges smcExt = changesFromExt.GetChanges(_attachments.ExtModelId);

                                if (smcExt != null)
                                {
                                    smc.SetFrom(smcExt);
                                }
                            }
                        }

                        // 2. Update Revit
                        RevitUpdater rvtUpd = new RevitUpdater(_attachments.RvtDoc);

                        // Geometry and subelement maps are refreshed before the undo end is
                        // marked, so the refreshed data is part of this undo step.
                        FinishFabricationModelChanges(smc, rvtUpd);

                        // 3. Finish undo matching
                        bool bSuccess = SteelDwgServices.Instance.Enabler.MarkUndoEnd(_attachments.Db.CADDatabase);
                        SCAssert.Assert(bSuccess, "Mark undo end failed");

                        // An empty undoId means nothing was stored for undo, so model changes are
                        // handled only if an undo item exists or an upgrade is running.
                        if (Guid.Empty != undoId || ((SteelModelSyncState.Instance(_attachments.RvtDoc) != null && SteelModelSyncState.Instance(_attachments.RvtDoc).DuringSCHUpgrade))) // register undo item only if something was saved there
                        {
                            // this first argument is a hack (at least for now) to do some stateful processing for fabric math update data
                            // we should come up with a better way to process this 
                            // see _oldnewUidDictionary - also hacky, also used for fabric math
                            string fabricUid = null;
                            _attachments.GetUndoInfo().HandleModelChanges(undoId, ref fabricUid , rvtUpd, _bAskRevit2UpdateGraphics);
                        }

                        // Listeners are notified only for direct transactions, not for task
                        // transactions.
                        if (_task == null && AttachmentsModified != null)
                        {
                            AttachmentsModified(_attachments);
                        }
                    }
                }
            }
        }

        private void releaseTransaction(bool bRollback)
        {
            if (_attachments != null)
            {
                SteelAttDocument.TransactionInfo ti = _attachments.TransInfo;

                if (ti != null)
                {
                    if (ti.Embedded == 1)
                    {
                        _attachments.TransInfo = null;
                    }
                    else
                    {
                        ti.Embedded--;
                    }
                }

                if (bRollback)
                {
                    SteelDwgServices.Instance.Changes.ClearChanges(_attachments.ExtModelId);
                }

                if (!_isReadOnly && _attachments.Db != null)
                {
                    Autodesk.AdvanceSteel.CADLink.Database.Database asDb = _attachments.Db.CADDatabase;

                    if (asDb != null)
                    {
                        SteelDwgServices.Instance.Enabler.MarkUndoEnd(asDb);

                        if (bRollback)
                        {
                            SteelDwgServices.Instance.Enabler.Undo(asDb, 1);
                        }
                    }
                }
            }
        }

        private void FinishFabricationModelChanges(SteelModelChanges smc, RevitUpdater rvtUpd)
        {
            updateChangedObjectsGeometry(smc);

            // update SubelementsInfo
            updateSubelementsMaps(smc, rvtUpd);
        }

        /// <summary>
        /// Regenerates and stores graphics for every new or changed element. With history data set,
        /// the stored history bytes are saved as they are instead of regenerating the graphics. The
        /// element ids are put in one set, so an element that is both new and changed is processed
        /// once.
        /// </summary>
        private void updateChangedObjectsGeometry(SteelModelChanges smc)
        {
            Stopwatch sw = null;

            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                sw = Stopwatch.StartNew();
                // With audit on, the count is the sum of new and changed items before duplicates
                // are removed, e.g. 3 new and 2 changed gives 5 even if one element is in both.
                int nChanges = 0;

                if (smc != null)
                {
                    nChanges += smc.NewItems.Count + smc.ChangedItems.Count;
                }

                ApplicationUtilities.WriteJournalComment($"Cyborg: Update changed objects geometry: {nChanges} objects", true);
            }

            var objectsToModify = new HashSet<Guid>();

            if (smc != null)
            {
                objectsToModify.UnionWith(smc.NewItems.Values);
                objectsToModify.UnionWith(smc.ChangedItems.Values);

                if (_attachments != null)
                {
                    var document = _attachments.RvtDoc;

                    if (document != null)
                    {
                        bool bIsPrimaryProcess = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().IsPrimaryProcess();

                        if (_HistoryData != null) // async serialization
                        {
                            using (var modelAccess = SteelModelManager.Instance.GetASLowLevelModelAccess(_attachments, false, false))
                            {
                                foreach (var id in objectsToModify)
                                {
                                    SteelElementGeometryHistoryData sega = getCachedGeometryDataForObjectFromTransactionTask(id);

                                    if (sega != null)
                                    {
                                        int nHistSize = sega.GetGeometryGenerationHistorySize();

                                        // Empty histories are skipped, so only non-zero buffers
                                        // are marshalled.
                                        if (nHistSize > 0)
                                        {
                                            using (MarshalBufferManager mbm = new MarshalBufferManager(nHistSize))
                                            {
                                                sega.GetGeometryGenerationHistory(mbm.Buffer);

                                                var fo = SteelModelManager.Instance.GetASObject(document, id);
                                                if (null != fo)
                                                {
                                                    AsyncRvtDataSerializer.SaveGraphicalData(fo, mbm.GetBytes());
                                                }
                                            }
                                        }
                                    }
                                }

                                modelAccess.Commit();

                            }
                        }
                        else
                        {
                            SteelElementTempGeometryContainer sgc = Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().GetSteelElementTempGeometryContainer(_attachments.RvtDoc);
                            if (sgc != null)
                            {
                                // The temporary container is cleared first so only geometry from
                                // this transaction is kept in it for later upload.
                                sgc.Reset();
                            }

                            using (var modelAccess = SteelModelManager.Instance.GetASLowLevelModelAccess(_attachments, !bIsPrimaryProcess, false))
                            {
                                foreach (var id in objectsToModify)
                                {
                                    using (var geomHelper = new GeomDisposeHelper())
                                    {
                                        var fo = SteelModelManager.Instance.GetASObject(document, id);

                                        if (null != fo)
                                        {
                                            var ggdh = AsyncRvtDataSerializer.LoadGraphicalData(fo);

                                            // Remapping ids through the old-to-new map lets
                                            // graphics built for the original elements match their
                                            // replacements.
                                            if (ggdh != null && _oldNewUidDictionary != null)
                                            {
                                                ggdh.Adapt(_oldNewUidDictionary);
                                            }

                                            geomHelper.graphicalData = SteelGraphicsUtilities.GetGraphics(document, fo, out geomHelper.fineGrep, out geomHelper.mediumGrep, out geomHelper.coarseGrep, out geomHelper.trf, ggdh, false, false);

                                            // Only the primary process writes the graphics into
                                            // the element; other processes just fill the temporary
                                            // container.
                                            if (bIsPrimaryProcess)
                                            {
                                                // Here is the serialization for normal (synchronous) scenarios           

                                                AsyncRvtDataSerializer.SaveGraphicalData(fo, geomHelper.graphicalData);
                                            }

                                            if (null != sgc)  // in case we want async serialization
                                            {
                                                storeGeometryDataCacheForObject(sgc, fo, ref geomHelper.fineGrep, ref geomHelper.mediumGrep, ref geomHelper.coarseGrep, geomHelper.trf, geomHelper.graphicalData);
                                            }
                                        }
                                    }
                                }

                                modelAccess.Commit();
                            }
                        }
                    }
                }
            }

            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                // sw is non-null here only if audit was enabled at the start; the setting is read
                // twice.
                sw.Stop();

                ApplicationUtilities.WriteJournalComment($"Cyborg: Update changed objects geometry: {sw.ElapsedMilliseconds} milliseconds", true);
            }
        }

        /// <summary>
        /// Updates subelement maps - maps of steel elements integration Ids to subelement Ids
        /// </summary>
        /// <param name="smc">Model changes</param>
        private void updateSubelementsMaps(SteelModelChanges smc, RevitUpdater rvtUpd)
        {
            // Erased elements are included in the reset so their stale subelement entries are
            // removed, but only new and changed ones are integrated again.
            if (smc != null && smc.AnyChanges())
            {
                var newAndModifiedSteelObjectsUids = new HashSet<Guid>();
                newAndModifiedSteelObjectsUids.UnionWith(smc.NewItems.Values);
                newAndModifiedSteelObjectsUids.UnionWith(smc.ChangedItems.Values);

                var allSteelObjectsUids = new HashSet<Guid>(newAndModifiedSteelObjectsUids);
                allSteelObjectsUids.UnionWith(smc.ErasedItems.Values);

                if (allSteelObjectsUids != null && _attachments != null)
                {
                    var subelementsInfo = _attachments.SubelementsInfo;
                    if (subelementsInfo != null)
                    {
                        if (rvtUpd != null)
                        {
                            // Changed Revit elements are collected before the maps are reset.
                            rvtUpd.CollectChangedElements();
                        }

                        _attachments.SubelementsInfo.Reset(allSteelObjectsUids);
                        var document = _attachments.RvtDoc;
                        if (document != null)
                        {
                            using (var md = SteelModelManager.Instance.GetASLowLevelModelAccess(_attachments, false, false))
                            {
                                
                                var sourceAsfaceElements = new HashSet<Guid>();

                                foreach (var id in newAndModifiedSteelObjectsUids)
                                {
                                    // An element that already belongs to a main element has that
                                    // main element rebuilt; otherwise it is integrated, and an
                                    // empty result means it has no main element.
                                    var edgeMainElement = subelementsInfo.GetMainElement(id);
                                    if (Guid.Empty == edgeMainElement)
                                    {
                                        var asfaceMainElement = subelementsInfo.IntegrateElement(document, id);

                                        if (Guid.Empty != asfaceMainElement)
                                        {
                                            sourceAsfaceElements.Add(asfaceMainElement);
                                        }
                                    }
                                    else
                                    {
                                        sourceAsfaceElements.Add(edgeMainElement);
                                    }
                                }
                                
                                // The main elements are held in a set, so each one is rebuilt once
                                // even if several of its parts changed.
                                foreach (var mainObjUID in sourceAsfaceElements)
                                {
                                    // get the object for which we have new subelements
                                    var feo = SteelModelManager.Instance.GetASObject(document, mainObjUID);

                                    if (null != feo)
                                    {
                                        IDictionary<Guid, SubelementsInfo.SubelementInfo> oldSubelIds = null;
                                        oldSubelIds = AsyncRvtDataSerializer.LoadSubelementsData(feo);

                                        if (oldSubelIds != null && _oldNewUidDictionary != null) // integration adaption case or fabric undo cancel - can't really tell which one is being processed here
                                        // in the case of fabric undo we should modify the subIds data, but in such a way as to handle the fabric undo process that follows later
                                        // basically perform the transformation, but mind the special cases (the generated ids added as "keep on undo" 
                                        {
                                            Dictionary<Guid, SubelementsInfo.SubelementInfo> oldSubelIds2 = new Dictionary<Guid, SubelementsInfo.SubelementInfo>();

                                            foreach (var v in oldSubelIds)
                                            {
                                                Guid id;
                                                // Each old subelement is re-keyed by its new id;
                                                // entries missing from the map are dropped after the
                                                // assert.
                                                if (_oldNewUidDictionary.TryGetValue(v.Key, out id))
                                                {

                                                    SubelementsInfo.SubelementInfo subelem = v.Value;
                                                    subelem.subId = id; // this is the new id we transform to (the old id gets stored as the key and gets discarded)
                                                    oldSubelIds2.Add(id, subelem);
                                                }
                                                else
                                                {
                                                    SCAssert.Assert(false, "Subelement missing from adapter dictionary");
                                                }
                                            }

                                            oldSubelIds = oldSubelIds2;
                                        }

                                        // only the integration adaption will make use of the fabric math here, it will integrate the updated subIds and preserve the original subelId
                                        // NOTE : this is actually a horrible hack for fabric math - trying to associated a single subeltIds data with the updated ids in some sort of funky transformation
                                        IDictionary<Guid, SubelementsInfo.SubelementInfo> newSubelIds = null;

                                        newSubelIds = subelementsInfo.BuildSubelementsIds(mainObjUID, oldSubelIds);

                                        AsyncRvtDataSerializer.SaveSubelementsData(feo, newSubelIds);
                                    }
                                }

                                md.Commit();
                            }
                        }
                    }
                }
            }
        }

        private SteelElementGeometryHistoryData getCachedGeometryDataForObjectFromTransactionTask(Guid id)
        {
            SteelElementGeometryHistoryData sega = null;

            if (_HistoryData != null)
            {
                _HistoryData.TryGetValue(id, out sega);
            }

            return sega;
        }

        /// <summary>
        /// Stores the regenerated graphics and the serialized history in the container, but only
        /// for task transactions. Null detail levels are replaced by empty lists through ref, so
        /// the caller's helper sees the replacements. An empty serialized history is not stored.
        /// </summary>
        private void storeGeometryDataCacheForObject(SteelElementTempGeometryContainer container, FilerObject fo,
            ref IList<Autodesk.Revit.DB.GeometryObject> fineGrep,
            ref IList<Autodesk.Revit.DB.GeometryObject> mediumGrep,
            ref IList<Autodesk.Revit.DB.GeometryObject> coarseGrep,
            Autodesk.Revit.DB.Transform trf, GraphicsGenerationDataHistory ggdh)
        {
            // don't do this unless running as some background task

            if (_task != null && null != fo && null != container)
            {
                if (fineGrep != null || mediumGrep != null || coarseGrep != null)
                {
                    // store graphics for later upload to revit
                    SteelElementGeometryData sgd = container.AddGeometryData(fo.GetUniqueId());

                    if (fineGrep == null)
                    {
                        fineGrep = new List<Autodesk.Revit.DB.GeometryObject>();
                    }
                    if (mediumGrep == null)
                    {
                        mediumGrep = new List<Autodesk.Revit.DB.GeometryObject>();
                    }
                    if (coarseGrep == null)
                    {
                        coarseGrep = new List<Autodesk.Revit.DB.GeometryObject>();
                    }
                    sgd.SetGraphics(fineGrep, mediumGrep, coarseGrep, trf);
                }

                // we don't know yet how to proceed from here 
                if (ggdh != null)
                {
                    GraphicalDataSerializer ser = new GraphicalDataSerializer();

                    byte[] buffer = ser.Save(ggdh);

                    if (buffer != null && buffer.Count() > 0)
                    {
                        SteelElementGeometryHistoryData sega = container.AddGeometryHistoryData(fo.GetUniqueId());

                        using (MarshalBufferManager mbm = new MarshalBufferManager(buffer)) // redundant buffer copy on this path - maybe we could avoid it in some way ?
                        {
                            sega.SetGeometryGenerationHistory(mbm.Buffer, mbm.BufferSize);
                        }
                    }
                }
            }
        }
        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// Dispose always cancels; after a Commit, CancelTransaction finds the transaction finished
        /// and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Cancel transaction if the committal wasn't marked
                CancelTransaction();

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }
}
