/*
 * Keeps one process-wide registry that ties each Revit document to its attached Advance Steel
 * model, a SteelAttDocument, and moves changes between the two. Nearly every method starts from
 * GetAttachments, and three dictionaries hold the shared state: attached models, models unlinked
 * in the primary process, and a map from the native CAD database pointer back to the Revit
 * document. Queued tasks are drained one per call through ExecuteDelayedTask, either on idle or
 * all at once before save and check-in, and each run ends in undo bookkeeping. New Advance Steel
 * objects become Revit proxy elements right away, while beams and joints are first collected and
 * then created in a second pass. Save, load, reload-latest and check-in serialize the model file
 * and its change increments into the document's SteelModelInfo storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Steel;

using Rvt = Autodesk.Revit.DB;
using Db = Autodesk.AdvanceSteel.DatabaseServices;
using AS = Autodesk.AdvanceSteel;
using CADAccess = Autodesk.AdvanceSteel.CADAccess;
using CADLink = Autodesk.AdvanceSteel.CADLink;
using ConstructionTypes = Autodesk.AdvanceSteel.ConstructionTypes;
using Modelling = Autodesk.AdvanceSteel.Modelling;

using AdSqlLocalDbMgr;

using Autodesk.SteelConnectionsDB.Materials;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnectionsDB.UI;
using Autodesk.SteelConnectionsDB.Tasks;
using Autodesk.SteelConnectionsDB.FamilyProfile;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using System.Windows.Forms;
using Autodesk.SteelConnections.ASRvtFamilyMapping;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Singleton: the static initializer creates the only instance and the constructor is private,
    /// so every dictionary below is shared by all open documents.
    /// </summary>
    internal class SteelModelManager
    {
        private static SteelModelManager _Instance = new SteelModelManager();
        /// <summary>
        /// Holds -1 until something outside this class assigns it; no member shown here reads or
        /// writes it.
        /// </summary>
        public static int MainThreadId { get; set; } = -1;

        private SteelModelManager() { }
        internal static SteelModelManager Instance { get { return _Instance; } }

        /// <summary>
        /// Idle is raised at the end of every Idling call, whether or not the document has an
        /// attachment. AttachmentsLoaded is raised after LoadAttachedModel or RegisterExtModel
        /// registers a model. AttachmentsClosing is raised by CloseAttachedModel while the
        /// attachment can still be found.
        /// </summary>
        internal event OnIdle Idle;
        internal event OnAttachmentLoaded AttachmentsLoaded;
        internal event OnAttachmentClosing AttachmentsClosing;

        internal delegate void OnIdle(Document doc);
        internal delegate void OnAttachmentLoaded(SteelAttDocument sad);
        internal delegate void OnAttachmentClosing(SteelAttDocument sad);

        /// <summary>
        /// Keyed by the CAD database's Internal pointer. Entries are added by LoadAttachedModel,
        /// RelinkExtModel and RegisterExtModel and removed by UnlinkExtModel. Because
        /// Dictionary.Add throws on a duplicate key, a second registration of the same database
        /// pointer fails loudly.
        /// </summary>
        private Dictionary<IntPtr, Document> _cadDb2RvtDoc = new Dictionary<IntPtr, Document>();
        /// <summary>
        /// At most one attachment per document. RegisterExtModel and RelinkExtModel check
        /// GetAttachments before they Add, and LoadAttachedModel only adds when no attachment
        /// exists.
        /// </summary>
        private Dictionary<Document, SteelAttDocument> _attachedModels = new Dictionary<Document, SteelAttDocument>();
        /// <summary>
        /// Only UnlinkExtModel adds here, and only in the primary process. Every attach path
        /// (LoadAttachedModel, RelinkExtModel, RegisterExtModel) clears the whole map, so it only
        /// holds models unlinked since the last attach.
        /// </summary>
        private Dictionary<Document, SteelAttDocument> _detachedModels = new Dictionary<Document, SteelAttDocument>();

        private IUIProxy _uiProxy;
        private SteelModelCallback _modelCallback = new SteelModelCallback();
        /// <summary>
        /// Constructed with 5000 and consulted only in the debug-mode branch of Idling.
        /// ResetDebugTimer restarts it.
        /// </summary>
        private DelayedTaskExecutionTimer _debugTimer = new DelayedTaskExecutionTimer(5000);


        internal IUIProxy UIProxy
        {
            get { return _uiProxy; }
            set { _uiProxy = value; }
        }

        internal SteelModelCallback ExtModelCallback { get { return _modelCallback; } }
        internal Dictionary<Document, SteelAttDocument> AttachedModels { get { return _attachedModels; } }


        /// <summary>
        /// True only when the uid is not Guid.Empty, the document has an attachment, and the link
        /// maps the uid to a non-blank handle. It does not try to open the Advance Steel object, so
        /// a stale link still counts as existing.
        /// </summary>
        internal bool ObjectExists(Document doc, Guid uid)
        {
            bool exists = false;
            if (Guid.Empty != uid)
            {
                SteelAttDocument att = GetAttachments(doc);
                if (null != att)
                {
                    string extHandle = att.RevitLink.GetExtHandle(uid);
                    exists = !String.IsNullOrWhiteSpace(extHandle);
                }
            }
            return exists;
        }

        /// <summary>
        /// All other GetASObject overloads end here. Null comes back for a null document, a blank
        /// handle, a document without an attachment, or a handle that does not open. The attachment
        /// only gates the lookup; the object itself is resolved through
        /// FilerObject.GetFilerObjectByHandle. Exceptions are reported through SCAssert and turned
        /// into a null result.
        /// </summary>
        internal FilerObject GetASObject(Document doc, string asHandle)
        {
            if (null == doc || String.IsNullOrWhiteSpace(asHandle))
                return null;

            FilerObject fo = null;
            SteelAttDocument att = GetAttachments(doc);
            if (null != att)
            {
                try
                {
                    fo = FilerObject.GetFilerObjectByHandle(asHandle);
                    // When the handle does not open, the assert reports it and fo stays null for
                    // the caller.
                    if (null == fo)
                    {
                        FilerObject testFo = FilerObject.GetFilerObjectByHandle(asHandle);

                        CADLink.Database.ObjectId testObjId = att.Db.getObjectIdFromHandle(asHandle);

                        AutoCAD.DatabaseServices.ObjectId acOo = new AutoCAD.DatabaseServices.ObjectId(testObjId.AsOldId());
                        bool bIsCorrect = acOo.IsValid;

                        SCAssert.Assert(false, "Cannot open AS object");
                    }
                }
                catch (System.Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }

            return fo;
        }

        /// <summary>
        /// Translates the uid into a handle through the attachment's RevitLink. An unmapped uid
        /// gives a blank handle, as ObjectExists also assumes, and the handle overload turns that
        /// into null.
        /// </summary>
        internal FilerObject GetASObject(Document doc, Guid asUid)
        {
            if (null == doc || Guid.Empty == asUid)
                return null;

            FilerObject fo = null;
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                string extHandle = att.RevitLink.GetExtHandle(asUid);
                fo = GetASObject(doc, extHandle);
            }

            return fo;
        }

        /// <summary>
        /// Forwards the handle of the CAD object id, so it has the same null rules as the handle
        /// overload.
        /// </summary>
        internal CADAccess.FilerObject GetASObject(Rvt.Document doc, CADLink.Database.ObjectId objIdAS)
        {
            if (null == doc)
                return null;

            return GetASObject(doc, objIdAS.Handle);
        }

        /// <summary>
        /// A null id is rejected here; otherwise the lookup goes on with id.ExtId.
        /// </summary>
        internal CADAccess.FilerObject GetASObject(Rvt.Document doc, ExtObjectId id)
        {
            if (null == doc || null == id)
                return null;

            return GetASObject(doc, id.ExtId);
        }

        /// <summary>
        /// Delegates to the attachment. Without an attachment, or if the call throws (reported
        /// through SCAssert), the result is null.
        /// </summary>
        internal ExtObjectId GetExtObjectId(Document doc, ElementId rvtId)
        {
            ExtObjectId asObjId = null;
            SteelAttDocument att = GetAttachments(doc);
            if (null != att)
            {
                try
                {
                    asObjId = att.GetExtObjectId(rvtId);
                }
                catch (System.Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }
            return asObjId;
        }

        /// <summary>
        /// If the lookup throws, entries whose Document is no longer a valid object are pruned and
        /// the lookup is retried once, and a second failure reaches the caller. A null doc makes
        /// TryGetValue throw ArgumentNullException on both tries, so that exception propagates. A
        /// missing key just yields null.
        /// </summary>
        internal SteelAttDocument GetAttachments(Document doc)
        {
            SteelAttDocument sad = null;
            try
            {
                _attachedModels.TryGetValue(doc, out sad);
            }
            catch (Exception)
            {
                SteelModelManager.Instance.RemoveInvalidAttachementsEntries();
                _attachedModels.TryGetValue(doc, out sad);
            }
            return sad;
        }

        /// <summary>
        /// Reads only the detached map. Unlike GetAttachments, it has no pruning retry.
        /// </summary>
        internal SteelAttDocument GetUnlinkedAttachments(Document doc)
        {
            SteelAttDocument sad = null;
            _detachedModels.TryGetValue(doc, out sad);
            return sad;
        }

        /// <summary>
        /// Maps the database's native pointer to its Revit document, then goes through
        /// GetAttachments. If the document's attachment has since been removed, the result is null
        /// even when the pointer is still mapped.
        /// </summary>
        internal SteelAttDocument GetAttachments(CADLink.Database.Database db)
        {
            SteelAttDocument sad = null;
            Document doc;
            if (_cadDb2RvtDoc.TryGetValue(db.Internal, out doc))
            {
                sad = GetAttachments(doc);
            }
            return sad;
        }

        /// <summary>
        /// Builds a new DocumentAccess over the attachment's ASDoc with the given read-only and
        /// propagate flags. With null attachments it asserts and returns null, so callers must
        /// check the result.
        /// </summary>
        internal AS.DocumentManagement.DocumentAccess GetASLowLevelModelAccess(SteelAttDocument attachments, bool bReadOnly, bool bPropagateChanges)
        {
            AS.DocumentManagement.DocumentAccess docAccess = null;

            if (null != attachments)
            {
                docAccess = new AS.DocumentManagement.DocumentAccess(attachments.ASDoc, bReadOnly, bPropagateChanges);
            }
            else
            {
                SCAssert.Assert(false, "Cannot start model access");
            }
            return docAccess;
        }

        /// <summary>
        /// Registers an empty external model only when SteelModelInfo has no ExtModelId yet. A
        /// document that already has one returns true without change. Missing info or any exception
        /// gives false.
        /// </summary>
        internal bool CreateAttachedModel(Document doc)
        {
            bool bSuccess = true;
            try
            {
                SteelModelInfo info = SteelModelInfo.Instance(doc);
                if (null == info)
                {
                    bSuccess = false;
                    SCAssert.Assert(false, "Cannot CreateAttachedModel");
                }
                else if (String.IsNullOrEmpty(info.ExtModelId))
                {
                    // The empty file name is passed on to LoadDwg as the model source.
                    bSuccess &= Instance.AttachExternalModel(doc, "");
                }
            }
            catch (Exception e)
            {
                SCAssert.Assert(false, e);
                bSuccess = false;
            }
            return bSuccess;
        }

        /// <summary>
        /// Success means RegisterExtModel returned a non-blank model id. A document that is already
        /// attached gets an empty id back and so fails.
        /// </summary>
        internal bool AttachExternalModel(Rvt.Document doc, string strExtModel)
        {
            bool bSuccess = true;

            bSuccess = !String.IsNullOrWhiteSpace(Instance.RegisterExtModel(doc, strExtModel));

            return bSuccess;
        }

        /// <summary>
        /// Runs at most one queued task per idle call, through ExecuteDelayedTask with the journal
        /// directive on. The out flag is set whenever tasks were queued at entry, even if none ran
        /// this time. Nothing happens for a document without an attachment or without sync state,
        /// but Idle is still raised.
        /// </summary>
        internal void Idling(Document doc, out bool bRaiseWithoutDelay)
        {
            bRaiseWithoutDelay = false;
            SteelAttDocument attach = Instance.GetAttachments(doc);
            if (null != attach && SteelModelSyncState.HasStateFor(doc))
            {
                TasksQueue tasks = attach.Tasks;
                if (tasks.Any())
                {
                    bool bIgnoreAsyncLimit = true;
                    // Only in this debug mode is execution throttled. If the head task has already
                    // executed, or the worker-process debug flag is on, it runs only when the
                    // debug timer's Process returns true. An unexecuted head task is left alone so
                    // it can run asynchronously. Outside debug mode every idle call runs one task.
                    if (ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsEmphasizesDelayedRegeneration"))
                    {
                        IASTask task = tasks.Peek();
                        if ((null != task && task.Executed) || ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsDisableWorkerProcess"))
                        {
                            bIgnoreAsyncLimit = _debugTimer.Process();
                        }
                        else
                        {
                            bIgnoreAsyncLimit = false; // try to execute ASYNC...
                        }
                    }

                    if (bIgnoreAsyncLimit)
                    {
                        // Propagation and the journal directive are both on, so
                        // DelayedTaskExecuted is reported to Revit's steel manager once the task
                        // has been dequeued.
                        ExecuteDelayedTask(doc, true, true);
                    }
                    bRaiseWithoutDelay = true;
                }
            }
            if (null != Idle)
                Idle(doc);
        }

        /// <summary>
        /// Drains the whole queue synchronously, one ExecuteDelayedTask per loop pass; each pass
        /// dequeues one task, so the loop ends. Unless the worker process is disabled by the debug
        /// flag, an unexecuted head task is first executed by Revit's steel manager by id, so
        /// ExecuteDelayedTask then takes its already-executed branch. The journal directive is off
        /// here.
        /// </summary>
        internal void ExecuteAllTasks(Document doc, bool bPropagateASChanges = true)
        {
            SteelAttDocument attach = GetAttachments(doc);
            if (null != attach)
            {
                TasksQueue attTasks = attach.Tasks;
                while (null != attTasks && attTasks.Any())
                {
                    if (!ApplicationUtilities.IsDebugModeEnabled("SteelConnectionsDisableWorkerProcess"))
                    {
                        IASTask task = attTasks.Peek();
                        if (!task.Executed)
                            Rvt.Steel.SteelModelManager.GetInstance().ExecuteTask(doc, task.Id);
                    }
                    ExecuteDelayedTask(doc, false, bPropagateASChanges);
                }
            }
            // Once the queue is empty, any Revit-side changes collected in RevitChanges are turned
            // into a task. The collection is cleared before that task runs synchronously with the
            // same propagation flag.
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                ChangesFromRvt myChanges = att.RevitChanges;
                IASTask task = myChanges.GetTask();
                if (null != task)
                {
                    myChanges.ClearChanges();
                    task.ExecuteSync(bPropagateASChanges);
                }
            }
        }

        /// <summary>
        /// Processes one queued task. It first flushes pending async redraws, then dequeues the
        /// head and gets its changes: recorded ones with their warnings if the task already ran
        /// elsewhere, or the repository's changes after running it here. It then posts warnings for
        /// connections deleted during the task, records undo info, and shows any task error. The
        /// return value is true only when Execute ran in this process and reported it handled the
        /// task; pre-executed tasks give false.
        /// </summary>
        internal bool ExecuteDelayedTask(Document doc, bool bDropJournalDirective, bool bPropagateASChanges)
        {
            bool bHandled = false;
            // Stays -1 when there is no attachment, an empty queue or no RevitLink. It is still
            // passed to DelayedTaskExecuted when the caller asked for the journal directive.
            int nUndoIndex = -1;
            string strInfo = "";

            SteelAttDocument attach = GetAttachments(doc);
            if (null != attach)
            {
                RedrawRvtElements redraw = attach.RedrawASync;
                // Redraws collected since the last call are run and the id set emptied before any
                // task is looked at, even when the queue turns out to be empty.
                if (null != redraw && redraw.AffectedRvtElementIds.Any())
                {
                    redraw.Execute(false);
                    redraw.AffectedRvtElementIds.Clear();
                }

                TasksQueue tasks = attach.Tasks;
                if (tasks.Any())
                {
                    // The task is disposed when this block ends, after its changes and undo info
                    // have been handled.
                    using (IASTask task = tasks.Dequeue())
                    {

                        if (null != task)
                        {
                            strInfo = task.GetInfo();
                            if (null == strInfo)
                                strInfo = "";

                            RvtExtLink rel = attach.RevitLink;

                            if (null != rel)
                            {
                                ChangesFromExt changesRepo = SteelDwgServices.Instance.Changes;
                                SteelModelChanges emc = null;
                                // Changes recorded by an external run are written into the
                                // repository under this model's id, replacing whatever it held, so
                                // later readers of ModelsChanges see the same set.
                                if (task.Executed)
                                {
                                    emc = task.ExecChanges;
                                    changesRepo.ModelsChanges[attach.ExtModelId] = emc;
                                    MemoryWarningsList warns = task.ExecWarnings;
                                    if (null != warns)
                                        warns.Post(doc);
                                }
                                else
                                {
                                    // Runs the task in this process, then reads what it produced
                                    // from the repository. VerifyChanges only does work when
                                    // auditing is enabled.
                                    bHandled = task.Execute(bPropagateASChanges);
                                    emc = changesRepo.GetChanges(attach.ExtModelId);

                                    if (null != emc)
                                        VerifyChanges(doc, emc);
                                }

                                // Warnings for deleted connections are posted inside a read-only
                                // fabrication transaction and only when a change set exists.
                                if (null != emc)
                                {
                                    using (FabricationReadOnlyTransaction fabricationTran = new FabricationReadOnlyTransaction(doc))
                                        PostWarningsForDelayedDeletedConnections(doc, emc);
                                }

                                nUndoIndex = 0;
                                // Collects the Revit ids whose graphics need no further
                                // regeneration: ids the task reports as already redrawn, every id
                                // the attachment is still calculating, and, for a ChangesFromRvt
                                // task, the elements it marked as delayed. HandleModelChanges then
                                // receives this set. The calculating ids are removed from the task
                                // only after they have been added.
                                RevitUpdater nothingToRegenerateElsewhere = new RevitUpdater(doc);
                                ISet<ElementId> alreadyUpdated = task.RvtIdsForWhichGraphicsIsAlreadyUpdated;
                                if (null != alreadyUpdated)
                                    nothingToRegenerateElsewhere.AddRvtIdsWithAlreadyUpToDateGraphics(alreadyUpdated);
                                nothingToRegenerateElsewhere.AddRvtIdsWithAlreadyUpToDateGraphics(attach.GetAllCalculatingIds());
                                if (task is ChangesFromRvt)
                                {
                                    ChangesFromRvt myChangesEx = task as ChangesFromRvt;
                                    nothingToRegenerateElsewhere.AddRevitElementsMarkedAsDelayed(myChangesEx);
                                    myChangesEx.RemoveCalculatingRvtIds();
                                }
                                // strInfo goes in by ref and may be changed. Its final value is
                                // what DelayedTaskExecuted receives below.
                                nUndoIndex = attach.GetUndoInfo().HandleModelChanges(task.Id, ref strInfo, nothingToRegenerateElsewhere, true);
                                task.ChangesAppliedToRevit = true;

                                string error = task.GetErrorMessage();
                                if (!String.IsNullOrEmpty(error))
                                {
                                    Instance.UIProxy?.DisplayWarning(Properties.Resources.RvtExtWarning_TaskDlgTitle, error, "");
                                }
                            }
                            // The audit runs only after the last queued task has been taken, when
                            // auditing is enabled, and never during a paste.
                            if (!tasks.Any() && SteelDwgSettingsManager.Instance.EnableAudit && !SteelModelSyncState.Instance(doc).DuringPaste)
                                AuditHelper.CheckCurrentModel(doc);
                        }
                        else
                        {
                            // A null task suppresses the journal directive, so Revit is not told
                            // that a task finished.
                            bDropJournalDirective = false;
                        }
                    }
                }
            }

            // Runs whenever the caller passed true and no null task turned it off, including when
            // there was no attachment or the queue was empty. In those cases it reports undo index
            // -1 with empty info.
            if (bDropJournalDirective)
            {
                Rvt.Steel.SteelModelManager.GetInstance().DelayedTaskExecuted(doc, nUndoIndex, strInfo);
            }

            return bHandled;
        }

        /// <summary>
        /// Audit-only consistency check over one change set. It asserts if the set holds new
        /// Advance Steel objects other than connection-related objects, user-defined points and
        /// subelements. It also asserts for erased objects linked to Revit elements other than
        /// StructuralConnectionHandler, and, in workshared documents, for erased linked elements
        /// not owned by the current user. It returns at once for a null set or when auditing is
        /// off.
        /// </summary>
        static internal void VerifyChanges(Document doc, SteelModelChanges emc)
        {
            if (null == emc)
                return;

            if (!SteelDwgSettingsManager.Instance.EnableAudit)
                return;

            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                using (new FabricationReadOnlyTransaction(doc))
                {
                    // A new object that cannot be opened is reported and skipped. The listed kinds
                    // are allowed because they create no standalone Revit element, and anything
                    // else trips the assert below.
                    foreach (Guid asUid in emc.NewItems.Values)
                    {
                        FilerObject fo = Instance.GetASObject(doc, asUid);
                        if (null == fo)
                        {
                            SCAssert.Assert(false, "Can't open AS object");
                            continue;
                        }
                        else if (fo is ConstructionTypes.AutoConstructionObject ||
                            fo is AS.Connection.Connection ||
                            fo is ConstructionTypes.ConstructionFeatureRule ||
                            fo is ConstructionTypes.ConnectionConstructionObject ||
                            fo is ConstructionTypes.RuleParameterSet ||
                            fo is Modelling.UserDefinedPoint ||
                            SteelModelUtilities.IsSubelement(fo, out Guid owner))
                        {
                            continue;
                        }

                        SCAssert.Assert(false, "It is forbidden to create new revit elements during the " +
                            "delayed task execution!!!");
                    }

                    foreach (Guid asUid in emc.ErasedItems.Values)
                    {
                        // Erased objects without a Revit element are fine, and so are erased
                        // connection handlers; any other linked element reaching this point
                        // triggers the assert.
                        ElementId rivId = att.RevitLink.GetRevitId(asUid);
                        if (ElementId.InvalidElementId == rivId)
                            continue;
                        else if (doc.GetElement(rivId) is StructuralConnectionHandler)
                            continue;

                        SCAssert.Assert(false, "It is forbidden to delete revit elements during the delayed" +
                            " task execution!!!");
                    }

                    if (doc.IsWorkshared)
                    {
                        foreach (Guid asUid in emc.ChangedItems.Values)
                        {
                            ElementId rivId = att.RevitLink.GetRevitId(asUid);
                            if (ElementId.InvalidElementId != rivId)
                            {
                                CheckoutStatus checkStat = Rvt.WorksharingUtils.GetCheckoutStatus(doc, rivId);
                            }
                            else
                            {
                                rivId = SteelModelUtilities.GetParentForSubelement(doc, asUid);
                                if (ElementId.InvalidElementId != rivId)
                                {
                                    CheckoutStatus checkStat = Rvt.WorksharingUtils.GetCheckoutStatus(doc, rivId);
                                }
                            }
                        }
                        // For every erased object still linked to a Revit element, the element
                        // must be checked out by the current user.
                        foreach (Guid asUid in emc.ErasedItems.Values)
                        {
                            ElementId rivId = att.RevitLink.GetRevitId(asUid);
                            if (ElementId.InvalidElementId != rivId)
                            {
                                CheckoutStatus checkStat = Rvt.WorksharingUtils.GetCheckoutStatus(doc, rivId);
                                if (CheckoutStatus.OwnedByCurrentUser != checkStat) // we may be fixing a check in our own elements only
                                {
                                    SCAssert.Assert(false, "We mofidied elements that are not checked out. " +
                                        "This may result in worksharing problems later.");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each erased uid still linked to a StructuralConnectionHandler whose Advance Steel
        /// handle is now blank, posts ConnectionFailedWarning on that handler. It then calls
        /// GetInputConnectionInfo for the same handler. Uids with no Revit element are skipped.
        /// </summary>
        static internal void PostWarningsForDelayedDeletedConnections(Document doc, SteelModelChanges emc)
        {
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                foreach (Guid uid in emc.ErasedItems.Values)
                {
                    ElementId extId = att.RevitLink.GetRevitId(uid);
                    if (ElementId.InvalidElementId != extId)
                    {
                        StructuralConnectionHandler handler = doc.GetElement(extId) as StructuralConnectionHandler;
                        if (null != handler && string.IsNullOrEmpty(att.RevitLink.GetExtHandle(uid)))
                        {
                            RvtExtWarnings.PostWarning(doc, extId, RvtExtWarnings.ConnectionFailedWarning);

                            List<Tuple<Guid, AS.Geometry.Point3d>> problemPoints;
                            SteelModelCallback.GetInputConnectionInfo(att, handler, out problemPoints);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one Advance Steel change set to Revit, optionally inside its own transaction.
        /// Any exception is reported and causes a rollback; otherwise the transaction is committed.
        /// With a null change set no transaction is started and nothing happens. With
        /// bStartRvtTransaction false the caller must already hold an open transaction.
        /// </summary>
        static internal void ApplyExtChanges2Rvt(Document doc, SteelModelChanges smc, bool bStartRvtTransaction)
        {
            Rvt.Transaction txn = null;
            bool bRollback = false;
            try
            {
                if (null != smc)
                {
                    if (bStartRvtTransaction)
                        if (null == txn)
                        {
                            txn = new Rvt.Transaction(doc, "SteelConnectionsDB - sync changes on idling");
                            txn.Start();
                        }
                    SyncAS2Revit(doc, smc);
                }
            }
            catch (Exception e)
            {
                SCAssert.Assert(false, "Exception during AS model synchronization", e);
                bRollback = true;
            }

            if (null != txn)
            {
                if (bRollback)
                {
                    txn.RollBack();
                }
                else
                {
                    txn.Commit();
                }
            }
        }

        /// <summary>
        /// Merges the change set's new items (handle to uid) with additionalNewItems and creates
        /// Revit elements for the result. A repeated handle keeps the change set's uid, and a
        /// different uid for the same handle only asserts. Example: NewItems {"A":g1} plus
        /// additional {"A":g1,"B":g2} gives {"A":g1,"B":g2}. An empty merge returns an empty map
        /// without touching Revit.
        /// </summary>
        static internal Dictionary<string, ElementId> AddNewEnts2Rvt(Document doc, SteelModelChanges emc,
            IReadOnlyDictionary<string, Guid>? additionalNewItems = null, bool bSubelemCheck = true)
        {
            var newElements = new Dictionary<string, ElementId>();
            Dictionary<string, Guid>? changesHere = null;
            if (null != emc && null != emc.NewItems)
                changesHere = new Dictionary<string, Guid>(
                    emc.NewItems.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

            if (null != additionalNewItems)
            {
                if (null == changesHere)
                    changesHere = new Dictionary<string, Guid>();

                foreach (var add in additionalNewItems)
                {
                    if (changesHere.ContainsKey(add.Key))
                    {
                        SCAssert.Assert(changesHere[add.Key] == add.Value, "We cannot have different uids for same handle");
                        continue;
                    }
                    changesHere[add.Key] = add.Value;
                }
            }

            if (null != changesHere && 0 < changesHere.Count)
                newElements = AddNewEnts2Rvt(doc, changesHere, bSubelemCheck);

            return newElements;
        }

        /// <summary>
        /// Creates Revit elements for new Advance Steel objects, keyed by handle. The DuringAddEnts
        /// flag guards against re-entry: a nested call returns an empty map, and the flag is always
        /// lowered because every exception is caught. Proxy elements are made during the loop.
        /// Beams and joints are only collected there and created afterwards by CreateRvtBeams and
        /// CreateRvtJoints, whose ids replace the InvalidElementId entries stored for them.
        /// </summary>
        static private Dictionary<string, ElementId> AddNewEnts2Rvt(Document doc, IReadOnlyDictionary<string, Guid> changesHere,
            bool bSubelemCheck)
        {
            var newElements = new Dictionary<string, ElementId>();
            SteelModelSyncState st = SteelModelSyncState.Instance(doc);
            if (st.DuringAddEnts)
                return newElements;

            st.DuringAddEnts = true;
            // adjust revit model to receive new objects
            try
            {
                if (changesHere.Any())
                {
                    SteelAttDocument att = Instance.GetAttachments(doc);
                    if (null != att)
                    {
                        RvtExtLink rel = att.RevitLink;
                        if (null != rel)
                        {
                            // Events for the uids being created are ignored while they are added.
                            // The set is cleared after creation even if creation threw, because
                            // the inner catch comes first.
                            SteelModelSyncState.Instance(doc).ElementsToIgnoreEventsFor = new HashSet<Guid>(changesHere.Select(pair => pair.Value));

                            HashSet<string> parentstoTouch = new HashSet<string>();
                            try
                            {
                                List<ObjectId> jointIds = new List<ObjectId>();
                                using (new FabricationReadOnlyTransaction(doc))
                                {
                                    foreach (var change in changesHere)
                                    {
                                        ElementId rvterId = SteelElementProperties.GetRevitId(doc, change.Value);
                                        // A uid that already has a Revit element is skipped, so
                                        // running the same change set twice creates nothing new.
                                        if (ElementId.InvalidElementId != rvterId)
                                            continue; // already setup from AS

                                        FilerObject fo = FilerObject.GetFilerObjectByHandle(change.Key);

                                        // Objects that are not user-relevant are not created.
                                        // User-relevant non-subelements are created. Subelements
                                        // are created only when bSubelemCheck is false, and
                                        // feature subelements never are: only their owner's handle
                                        // is recorded.
                                        bool filteredObj = false;
                                        if (SteelDwgServices.IsUserRelevantObject(fo))
                                        {
                                            Guid owner = Guid.Empty;
                                            bool isSubel = SteelModelUtilities.IsSubelement(fo, out owner);
                                            if (isSubel)
                                            {
                                                filteredObj = false;
                                                if (fo is ConstructionTypes.FeatureObject) // => an AS subelement
                                                {
                                                    string extHandleOwner = rel.GetExtHandle(owner);
                                                    SCAssert.Assert(!String.IsNullOrWhiteSpace(extHandleOwner), "Missing subelement parent");
                                                    parentstoTouch.Add(extHandleOwner);
                                                    continue;
                                                }
                                                else if (!bSubelemCheck)
                                                    filteredObj = true;
                                            }
                                            else
                                                filteredObj = true;
                                        }
                                        if (filteredObj)
                                        {
                                            ElementId rvtFeatId = Instance.CreateAssociatedRvtElement(doc, att.DefProvider, rel, fo, jointIds, parentstoTouch);
                                            // For beams and joints this stores InvalidElementId
                                            // for now; the merge after the loop overwrites it with
                                            // the real id.
                                            newElements[change.Key] = rvtFeatId;
                                        }
                                    }
                                }

                                // CreateRvtBeams works on every delayed object held in the sync
                                // state, including beams queued before this call, and then clears
                                // that list.
                                Dictionary<string, ElementId> createdBeams = Instance.CreateRvtBeams(doc, att);
                                Dictionary<string, ElementId> createdJoints = Instance.CreateRvtJoints(doc, att, jointIds);
                                foreach (var beam in createdBeams)
                                    newElements[beam.Key] = beam.Value;
                                foreach (var joint in createdJoints)
                                    newElements[joint.Key] = joint.Value;
                            }
                            catch (System.Exception e)
                            {
                                SCAssert.Assert(false, "Exception during AS changes propagation to Rvt: ", e);
                            }
                            SteelModelSyncState.Instance(doc).ElementsToIgnoreEventsFor.Clear();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                SCAssert.Assert(false, "Exception during AS model synchronization: ", e);
            }
            st.DuringAddEnts = false;

            return newElements;
        }

        /// <summary>
        /// Removes the Revit elements for erased Advance Steel objects, then adds new ones. The
        /// links are removed before doc.Delete, and erased objects without a Revit element are
        /// ignored. It needs an open Revit transaction, which ApplyExtChanges2Rvt can provide.
        /// </summary>
        static private void SyncAS2Revit(Document doc, SteelModelChanges emc)
        {
            if (null != emc)
            {
                SteelAttDocument att = Instance.GetAttachments(doc);
                if (null != att)
                {
                    RvtExtLink rel = att.RevitLink;
                    if (null != rel)
                    {
                        List<ElementId> docElemIds2Del = new List<ElementId>();
                        foreach(var de in emc.ErasedItems)
                        {
                            ElementId rvtId = rel.GetRevitId(de.Value);
                            if (ElementId.InvalidElementId != rvtId)
                            {
                                docElemIds2Del.Add(rvtId);
                            }
                        }
                        if(docElemIds2Del.Count > 0)
                        {
                            rel.RemoveLinks(docElemIds2Del);
                            doc.Delete(docElemIds2Del);
                        }

                        AddNewEnts2Rvt(doc, emc, null, true);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a Revit beam for each delayed handle that opens as a Beam, tags it with the
        /// beam's uid, and maps the handle to the new id. Handles that fail to open or are not
        /// beams are skipped. The delayed list is cleared even when RevitLink is null, so those
        /// beams are dropped rather than retried. An empty list returns at once.
        /// </summary>
        internal Dictionary<string, ElementId> CreateRvtBeams(Document doc, SteelAttDocument attachments)
        {
            var handToElemId = new Dictionary<string, ElementId>();

            var smi = SteelModelSyncState.Instance(doc);
            if (!smi.DelayedObjects.Any())
                return handToElemId; // empty

            var rel = attachments.RevitLink;
            if (null != rel)
            {
                using (new FabricationReadOnlyTransaction(doc))
                {
                    foreach (var fullhandle in smi.DelayedObjects)
                    {
                        var fo = FilerObject.GetFilerObjectByHandle(fullhandle);
                        if (fo != null)
                        {
                            if (fo is Modelling.Beam b)
                            {
                                var revBeam = RvtCreator.CreateBeam(doc, b);
                                if (revBeam != null)
                                {
                                    SteelElementProperties.AddToElement(revBeam, b.GetUniqueId(), true);
                                    handToElemId[fullhandle] = revBeam.Id;
                                }
                            }
                        }
                    }
                };
            }

            SteelModelSyncState.Instance(doc).ClearDelayedObjects();
            // we just have canceled all delayed operations and will handle all by default from now on
            return handToElemId;
        }

        /// <summary>
        /// Recursive check. A rule-based joint passes only if the palette knows its
        /// NewRuleTypeRunName, and each driven object that is itself a passive construction object
        /// must pass too; the first failure stops the scan. Null gives false. Driven objects that
        /// do not open as passive construction objects are ignored.
        /// </summary>
        internal bool CanBeLoadedInRevit(ConstructionTypes.PassiveConstructionObject joint)
        {
            if (null == joint)
                return false;

            bool bCanAdd = true;
            if (joint is ConstructionTypes.UserAutoConstructionObject)
            {
                ConstructionTypes.UserAutoConstructionObject uacoJoint = joint as ConstructionTypes.UserAutoConstructionObject;
                var data = ConnectionTypesContainer.Instance.GetStructuralConnectionData(uacoJoint.NewRuleTypeRunName);
                if (null == data)
                    bCanAdd = false;
            }
            if (bCanAdd)
            {
                foreach (ObjectId obj in joint.Drivens)
                {
                    FilerObject filerObj = CADAccess.DatabaseManager.Open(obj);
                    if (filerObj is ConstructionTypes.PassiveConstructionObject)
                    {
                        bCanAdd = CanBeLoadedInRevit(filerObj as ConstructionTypes.PassiveConstructionObject);
                        if (!bCanAdd)
                            break;
                    }
                }
            }
            return bCanAdd;
        }

        /// <summary>
        /// XData key on a custom connection under which the Revit handler type's ElementId is kept
        /// as 8 bytes. SetTypeInCustomConnection writes it and GetTypeFromCustomConnection reads
        /// it.
        /// </summary>
        static internal readonly string CustomConnectionSourceTypeKey = "CustomConnectionSourceTypeKey-{1DCB4B92-D8AC-4021-A902-2E1420C83DCE}";
        /// <summary>
        /// Reads the stored bytes and turns the first eight into an Int64 with BitConverter,
        /// matching what SetTypeInCustomConnection writes. Any failure gives null: missing data
        /// (ToInt64 throws on null), fewer than eight bytes, or an element that is not a
        /// StructuralConnectionHandlerType.
        /// </summary>
        static internal StructuralConnectionHandlerType GetTypeFromCustomConnection(Document doc, ConstructionTypes.UserDefinedConnectionInstance customConnection)
        {
            try
            {
                // setup of type new for preview update or given back during stc sync
                byte[] id = customConnection.getXData(SteelModelManager.CustomConnectionSourceTypeKey);
                Int64 id64ics = BitConverter.ToInt64(id, 0);
                ElementId eId = new ElementId(id64ics);
                return doc.GetElement(eId) as StructuralConnectionHandlerType;
            }
            catch { return null; }
        }

        /// <summary>
        /// Stores the 8 bytes of the type's ElementId value under the key. Any exception from
        /// setXData gives false.
        /// </summary>
        static internal bool SetTypeInCustomConnection(StructuralConnectionHandlerType sourceType, ConstructionTypes.UserDefinedConnectionInstance customConnection)
        {
            try
            {
                customConnection.setXData(SteelModelManager.CustomConnectionSourceTypeKey, BitConverter.GetBytes(sourceType.Id.Value));
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Rule-based joints are matched through the palette entry for NewRuleTypeRunName. An
        /// existing handler type with the same ConnectionGuid is reused; otherwise one is created
        /// with the palette description as name and the palette category. Custom connections use
        /// the type stored in their XData. Any other kind, or a joint missing from the palette,
        /// gives null.
        /// </summary>
        internal StructuralConnectionHandlerType MatchConnectionTypeForSteelConnection(Document doc, ConstructionTypes.AutoConstructionObject steelConnection)
        {
            StructuralConnectionHandlerType type = null;

            if (steelConnection is ConstructionTypes.UserAutoConstructionObject)
            {
                ConstructionTypes.UserAutoConstructionObject uacoJoint = steelConnection as ConstructionTypes.UserAutoConstructionObject;
                List<StructuralConnectionHandlerType> existingTypes = new List<StructuralConnectionHandlerType>();
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                fec.OfClass(typeof(StructuralConnectionHandlerType));
                if (fec.Count() > 0)
                    existingTypes = fec.Cast<StructuralConnectionHandlerType>().ToList();

                var paletteTypeInfo = ConnectionTypesContainer.Instance.GetStructuralConnectionData(uacoJoint.NewRuleTypeRunName);
                if (null != paletteTypeInfo)
                {
                    type = existingTypes.Where(x => x.ConnectionGuid.Equals(paletteTypeInfo.TypeId)).FirstOrDefault();
                    if (null == type)
                    {
                        type = StructuralConnectionHandlerType.Create(doc, paletteTypeInfo.Description, paletteTypeInfo.TypeId, paletteTypeInfo.Description, new ElementId(paletteTypeInfo.GetRvtCategory()));
                    }
                }
            }
            else if (steelConnection is ConstructionTypes.UserDefinedConnectionInstance)
            {
                type = GetTypeFromCustomConnection(doc, steelConnection as ConstructionTypes.UserDefinedConnectionInstance);
            }
            return type;
        }

        /// <summary>
        /// Creates a StructuralConnectionHandler for each collected joint not yet linked to Revit
        /// and maps its handle to the new id. Drivers that are user-defined points become
        /// connection input points; other drivers become Revit references through their uid. A
        /// handler is created only with at least one reference and a matching type, and it is
        /// tagged with the joint's uid and set to override type parameters. Joints that cannot be
        /// loaded only trigger an assert.
        /// </summary>
        internal Dictionary<string, ElementId> CreateRvtJoints(Document doc, SteelAttDocument attachments, List<ObjectId> jointIds)
        {
            var handToElemId = new Dictionary<string, ElementId>();
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                RvtExtLink rel = att.RevitLink;
                if (null != rel)
                {
                    if (jointIds.Count > 0)
                    {
                        using (new FabricationReadOnlyTransaction(doc))
                        {
                            foreach (ObjectId joint in jointIds)
                            {
                                string strHandle = joint.Handle;
                                ElementId existingElementID = rel.GetRevitId(strHandle);
                                if (existingElementID != ElementId.InvalidElementId)
                                    continue;

                                ConstructionTypes.AutoConstructionObject com = CADAccess.DatabaseManager.Open(joint) as ConstructionTypes.AutoConstructionObject;    //the coupler
                                if (null != com)
                                {
                                    if (CanBeLoadedInRevit(com))
                                    {
                                        List<Modelling.UserDefinedPoint> cPoints = new List<Modelling.UserDefinedPoint>();
                                        IList<Rvt.Reference> refs = new List<Rvt.Reference>();
                                        foreach (ObjectId driverId in com.Drivers)
                                        {
                                            FilerObject driver = CADAccess.DatabaseManager.Open(driverId);
                                            if (null != driver)
                                            {
                                                Modelling.UserDefinedPoint udp = driver as Modelling.UserDefinedPoint;
                                                if (null == udp)
                                                {
                                                    Guid guid = driver.GetUniqueId();
                                                    ElementId elemID = SteelModelUtilities.GetParentForSubelement(doc, guid);
                                                    if (elemID == ElementId.InvalidElementId)
                                                    {
                                                        elemID = rel.GetRevitId(guid);
                                                    }

                                                    Rvt.Reference reference = SteelElementProperties.GetReference(doc, guid);
                                                    if (null != reference)
                                                        refs.Add(reference);
                                                }
                                                else
                                                    cPoints.Add(udp);
                                            }
                                        }
                                        if (refs.Count > 0)
                                        {
                                            if (com is ConstructionTypes.UserDefinedConnectionInstance)
                                            {
                                                // Custom connections pass their references to the
                                                // handler in reverse driver order.
                                                refs = refs.Reverse().ToList();
                                            }
                                            StructuralConnectionHandlerType type = MatchConnectionTypeForSteelConnection(doc, com);
                                            if (null != type)
                                            {
                                                // Point coordinates are converted to XYZ and scaled
                                                // to feet for Revit, and each point carries the uid
                                                // of its user-defined point.
                                                var connHandler = SteelConnectionUtil.CreateStructuralConnectionHandler(doc, refs.ToList(), type.Id, "dummy",
                                                    cPoints.ToList().Select(x => new ConnectionInputPoint(GeometryConversion.ScaleToFeet(GeometryConversion.ToXYZ(x.Point)), x.GetUniqueId())).ToList());
                                                SteelElementProperties.AddToElement(connHandler, com.GetUniqueId(), false);
                                                handToElemId[com.Handle] = connHandler.Id;
                                                connHandler.OverrideTypeParams = true;
                                            }
                                            else
                                            {
                                                SCAssert.Assert(false, "Failed to find a rvt connection type for steel connection");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SCAssert.Assert(false, "Joint type not found in palette xml!");
                                    }
                                }
                            }
                        };
                    }
                }
            }

            return handToElemId;
        }

        /// <summary>
        /// Sorts one new object into a creation path. Beams go on the sync state's delayed list,
        /// joints (auto construction objects) go into jointIds, and construction elements with a
        /// known geometry type get a SteelProxyElement tagged with their uid at once. Only the
        /// proxy path returns a real id; the others return InvalidElementId and rely on
        /// CreateRvtBeams and CreateRvtJoints running afterwards. A feature's owner handle is added
        /// to parentstoTouch.
        /// </summary>
        internal ElementId CreateAssociatedRvtElement(Document doc, DefaultsProvider provider, RvtExtLink rel,
            FilerObject fo, List<ObjectId> jointIds, HashSet<string> parentstoTouch)
        {
            ElementId elemId = ElementId.InvalidElementId;

            if (fo is Modelling.Beam)
            {
                SteelModelSyncState.Instance(doc).AddDelayedObject(fo.Handle);
            }
            else if (fo is ConstructionTypes.AutoConstructionObject)
            {
                jointIds.Add(fo.GetObjectId());
            }
            else
            {
                GeomObjectType objType;
                if (GetAssociatedObjectType(fo, out objType))
                {
                    ConstructionTypes.ConstructionElement anyElement = fo as ConstructionTypes.ConstructionElement;
                    if (null != anyElement)
                    {
                        SteelProxyElement proxy = SteelProxyElement.Create(doc, objType);
                        SteelElementProperties.AddToElement(proxy, anyElement.GetUniqueId(), true);
                        elemId = proxy.Id;

                        ConstructionTypes.FeatureObject feat = fo as ConstructionTypes.FeatureObject; // => an AS subelement
                        if (null != feat)
                        {
                            FilerObject owner = feat.GetOwner();
                            if (null != owner)
                            {
                                string extHandleOwner = owner.Handle;
                                parentstoTouch.Add(extHandleOwner);
                            }
                            else
                                SCAssert.Assert(false, "AS feature without owner");
                        }
                    }
                    else
                        SCAssert.Assert(false, "What are we trying to add here?");
                }
            }

            return elemId;
        }

        /// <summary>
        /// Returns 0 for a null document, a null element, or when no material resolves; otherwise
        /// it reads the structural density of the resolved Revit material.
        /// </summary>
        internal static double GetMaterialDensity(ConstructionTypes.AtomicElement atomic, Document doc)
        {
            double dDensity = 0;
            if (null != doc)
            {
                if (null != atomic)
                {
                    ElementId matId = GetMaterial(atomic, doc);
                    if (matId != ElementId.InvalidElementId)
                    {
                        return GetMaterialDensity(matId, doc);
                    }
                }
            }
            return dDensity;
        }

        /// <summary>
        /// Follows the material to its structural asset and returns that asset's Density. A missing
        /// material, property set or asset gives 0.
        /// </summary>
        internal static double GetMaterialDensity(ElementId matId, Document doc)
        {
            double dDensity = 0;
            if (matId != ElementId.InvalidElementId)
            {
                Rvt.Material mat = doc.GetElement(matId) as Rvt.Material;
                if (mat != null)
                {
                    PropertySetElement propSet = doc.GetElement(mat.StructuralAssetId) as PropertySetElement;
                    if (propSet == null)
                        return dDensity;

                    var structAsz = propSet.GetStructuralAsset();
                    if (structAsz == null)
                        return dDensity;

                    dDensity = structAsz.Density;
                }
            }
            return dDensity;
        }

        /// <summary>
        /// Tries the Revit material named by the element's material first, then the default
        /// material for its geometry type. atomic must not be null, since its Material is read
        /// before any check; GetMaterialDensity checks this before calling.
        /// </summary>
        internal static ElementId GetMaterial(ConstructionTypes.AtomicElement atomic, Document doc)
        {
            string mName = atomic.Material;
            ElementId matId = SteelElementProperties.GetRevitMaterialId(doc, mName);
            if (ElementId.InvalidElementId == matId)
            {
                GeomObjectType objType;
                if (GetAssociatedObjectType(atomic, out objType))
                {
                    matId = Instance.ExtModelCallback.GetDefaultMaterialId(doc, objType);
                }
            }
            return matId;
        }

        /// <summary>
        /// Ignores the element's material name and uses only the default material for its geometry
        /// type, or InvalidElementId if the type is not recognised.
        /// </summary>
        internal static ElementId GetRevitMaterialByObjectType(Document doc, ConstructionTypes.AtomicElement atomic)
        {
            ElementId matId = ElementId.InvalidElementId;
            GeomObjectType objType;
            if (GetAssociatedObjectType(atomic, out objType))
            {
                matId = Instance.ExtModelCallback.GetDefaultMaterialId(doc, objType);
            }
            return matId;
        }

        /// <summary>
        /// The first matching branch wins, so order decides overlaps: BeamNotch2Ortho and
        /// BeamNotchEx both map to BeamNotch, while BeamMultiContourNotch maps to BeamNotchEx. Any
        /// active construction element that is not a Connection returns true even when no subtype
        /// matches, with objType left as Unknown. Rule-based joints map to Joint and custom
        /// connections to CustomConnection.
        /// </summary>
        internal static bool GetAssociatedObjectType(FilerObject fo, out GeomObjectType objType)
        {
            objType = GeomObjectType.Unknown;
            bool objTypeFound = false;

            if (fo is ConstructionTypes.ActiveConstructionElement && !(fo is AS.Connection.Connection))
            {
                if (fo is Modelling.Plate)
                    objType = GeomObjectType.Plate;
                else if (fo is Modelling.StraightBeam)
                    objType = GeomObjectType.Beam;
                else if (fo is Modelling.AnchorPattern)
                    objType = GeomObjectType.AnchorPattern;
                else if (fo is Modelling.BoltPattern)
                    objType = GeomObjectType.BoltPattern;
                else if (fo is Modelling.Connector) // they will be regenerated independently in ST
                    objType = GeomObjectType.Connector;
                else if (fo is Modelling.WeldPattern)
                    objType = GeomObjectType.WeldPattern;
                else if (fo is AS.Connection.ConnectionHoleFeature)
                    objType = GeomObjectType.HoleFeature;
                else if (fo is Modelling.BeamShortening)
                    objType = GeomObjectType.BeamShortening;
                else if (fo is Modelling.BeamNotch2Ortho || fo is Modelling.BeamNotchEx) // there is a lot of cases were BeamNotchEx is set back to a beamNotch2Ortho
                    objType = GeomObjectType.BeamNotch;
                else if (fo is Modelling.BeamMultiContourNotch)
                    objType = GeomObjectType.BeamNotchEx;
                else if (fo is Modelling.PlateFeatShortening)
                    objType = GeomObjectType.PlateShortening;
                else if (fo is Modelling.PlateFeatVertFillet)
                    objType = GeomObjectType.FilletShortening;
                else if (fo is Modelling.PlateContourNotch)
                    objType = GeomObjectType.PlateContourNotch;
                else if (fo is Modelling.PlateFeatContour)
                    objType = GeomObjectType.PlateContourCut;

                objTypeFound = true;
            }
            else if (fo is ConstructionTypes.UserAutoConstructionObject)
            {
                objType = GeomObjectType.Joint;
                objTypeFound = true;
            }
            else if (fo is ConstructionTypes.UserDefinedConnectionInstance)
            {
                objType = GeomObjectType.CustomConnection;
                objTypeFound = true;
            }

            return objTypeFound;
        }

        /// <summary>
        /// Finds the object's main element and subelement index through SubelementsInfo, takes the
        /// main element's Revit id, and asks SteelElementProperties for the built-in category of
        /// that subelement. A result of -1 is treated as no category. rvtCategory stays null when
        /// there is no attachment, no link, or no Revit element.
        /// </summary>
        internal static void GetAssociatedRvtCategory(Document doc, FilerObject fo, out Rvt.Category rvtCategory)
        {
            rvtCategory = null;
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                RvtExtLink rel = att.RevitLink;
                SubelementsInfo subInfo = att.SubelementsInfo;
                Guid fullSubId = fo.GetUniqueId();
                if (null != subInfo && null != rel)
                {
                    Guid parUid = subInfo.GetMainElement(fullSubId);
                    int nSubId = subInfo.GetRvtSubelementId(fullSubId);

                    ElementId extId = rel.GetRevitId(parUid);
                    if (ElementId.InvalidElementId != extId)
                    {
                        BuiltInCategory rvtCategoryFromSteel = (BuiltInCategory)SteelElementProperties.GetRevitBuiltInCategory(doc, extId, nSubId).GetHashCode();
                        if ((BuiltInCategory)(-1) != rvtCategoryFromSteel)
                        {
                            rvtCategory = Rvt.Category.GetCategory(doc, rvtCategoryFromSteel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the Advance Steel objects whose Revit elements were deleted. Rule-based joints
        /// also take their CreatedObjects with them. Objects are all gathered first and deleted in
        /// a second pass. A failing uid is reported and skipped, but an exception in the deletion
        /// pass stops the remaining deletions.
        /// </summary>
        internal void AssociatedRvtElementsDeleted(Document doc, IList<Guid> arrUidsDeleted)
        {
            SteelAttDocument att = GetAttachments(doc);
            if (null != att)
            {
                RvtExtLink rel = att.RevitLink;
                List<FilerObject> migUsersToEraseToo = new List<FilerObject>();
                foreach (var id in arrUidsDeleted)
                {
                    try
                    {
                        string extHandle = rel.GetExtHandle(id);
                        if (!String.IsNullOrWhiteSpace(extHandle))
                        {
                            FilerObject obj = CADAccess.FilerObject.GetFilerObjectByHandle(extHandle);
                            if (null != obj)
                            {
                                if (obj is ConstructionTypes.UserAutoConstructionObject)
                                {
                                    migUsersToEraseToo.AddRange((obj as ConstructionTypes.UserAutoConstructionObject).CreatedObjects);
                                }
                                migUsersToEraseToo.Add(obj);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        SCAssert.Assert(false, e);
                    }
                }
                try
                {
                    foreach (FilerObject obj in migUsersToEraseToo)
                    {
                        if (null != obj) //will erase subelements, too
                            obj.DelFromDb();
                    }
                }
                catch (System.Exception e)
                {
                    SCAssert.Assert(false, e);
                }
            }
        }

        /// <summary>
        /// Makes sure a model file for the flavour exists at the path. An existing file whose hash
        /// matches the stored one is reused. A mismatched file is deleted and rebuilt from the
        /// stored bytes, and so is a missing file. When no stored data exists for the flavour,
        /// nothing is written and success is still reported, so the caller opens from an empty
        /// start and replays increments. bFoundNeededVersion reports whether stored data for the
        /// flavour was found.
        /// </summary>
        internal bool BuildTempModelFileIfAvailable(Document doc, SteelModelFlavour flavour,
            string strFullFilePath, ref bool bFoundNeededVersion)
        {
            bool bSuccess = false;

            SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
            if (null != steelinfo)
            {
                bFoundNeededVersion = steelinfo.GetExtModelDataHash(flavour, out string csHash);
                bool bHasToBuild = false;
                if (File.Exists(strFullFilePath))
                {
                    string strHash = SteelModelUtilities.GetLocalFileHash(strFullFilePath);
                    if (String.Compare(csHash, strHash) != 0)
                    {
                        try
                        {
                            File.Delete(strFullFilePath);
                        }
                        catch (System.Exception e)
                        {
                            SCAssert.Assert(false, "Cannot delete old ext model", e);
                        }
                        bHasToBuild = true;
                    }
                    else
                    {
                        bSuccess = true;
                    }
                }
                else
                {
                    bHasToBuild = true;
                }
                if (bHasToBuild)
                {
                    if (bFoundNeededVersion)
                    {
                        int size = steelinfo.GetExtModelDataSize(flavour);
                        // Stored data reported as found but with zero size is inconsistent, so it
                        // asserts and leaves bSuccess false.
                        if (size > 0)
                        {
                            using (MarshalBufferManager binMan = new MarshalBufferManager(size))
                            {
                                bool bSucceededMarshalCall = steelinfo.GetExtModelData(flavour, binMan.Buffer, binMan.BufferSize);

                                SCAssert.Assert(bSucceededMarshalCall, "Inconsistent ext model info");

                                bSuccess = SteelModelUtilities.RestoreModelFromData(binMan.GetBytes(), strFullFilePath);
                            }
                        }
                        else
                        {
                            SCAssert.Assert(false, "Inconsistent ext model info");
                        }
                    }
                    else
                    {
                        //case of master; we need something to open...
                        bSuccess = true;
                    }
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Builds, but does not register, an attachment: it prepares the temp file, loads it under
        /// the stored model id, and, if the flavour's data was missing, rebuilds the model by
        /// replaying increments. Master replays every stored increment, and Workset replays the
        /// first nNumLastSTCChanges. extraChangesToApply is appended last and everything is applied
        /// once. For Master, the saved local increment becomes attDoc.ModelChanges without being
        /// applied. The result is null when info is missing or the file cannot be prepared.
        /// </summary>
        internal SteelAttDocument BuildAttachment(Document doc, SteelModelFlavour flavour, string strDestinationPath,
                        int nNumLastSTCChanges, SteelModelChangesIncrement extraChangesToApply)
        {
            SteelAttDocument attDoc = null;

            SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
            if (null != steelinfo)
            {
                string extModelId = steelinfo.ExtModelId;
                bool bFoundNeededVersion = false;
                if (BuildTempModelFileIfAvailable(doc, flavour, strDestinationPath, ref bFoundNeededVersion))
                {
                    attDoc = new SteelAttDocument(doc);
                    attDoc.ExtModelFilePath = strDestinationPath;
                    string strLoafExtModelId = SteelDwgServices.Instance.LoadDwg(attDoc, strDestinationPath, extModelId);
                    attDoc.ExtModelId = strLoafExtModelId;
                    SteelModelChangesIncrement modChanges = null;

                    if (!bFoundNeededVersion)
                    {
                        if (SteelModelFlavour.Master == flavour)
                        {
                            int nNumChangesIncr = steelinfo.GetExtModelChangesIncrementsCount();
                            modChanges = new SteelModelChangesIncrement();
                            for (int i = 0; i < nNumChangesIncr; ++i)
                            {
                                int nBufSize = steelinfo.GetExtModelChangesIncrementSize(i);
                                if (nBufSize > 0)
                                {
                                    using (MarshalBufferManager binMan = new MarshalBufferManager(nBufSize))
                                    {
                                        bool bSucceededMarshalCall = steelinfo.GetExtModelChangesIncrement(i, binMan.Buffer, binMan.BufferSize);
                                        SteelModelChangesIncrement nextIncr = new SteelModelChangesIncrement(binMan.GetBytes());
                                        modChanges.AddChanges(nextIncr);
                                    }
                                }
                            }
                        }
                        else if (SteelModelFlavour.Workset == flavour)
                        {
                            modChanges = new SteelModelChangesIncrement();
                            // Counts from increment 0, so nNumLastSTCChanges = 3 replays
                            // increments 0, 1 and 2. Increments with zero size are skipped.
                            for (int i = 0; i < nNumLastSTCChanges; ++i)
                            {
                                int nBufSize = steelinfo.GetExtModelChangesIncrementSize(i);
                                if (nBufSize > 0)
                                {
                                    using (MarshalBufferManager binMan = new MarshalBufferManager(nBufSize))
                                    {
                                        bool bSucceededMarshalCall = steelinfo.GetExtModelChangesIncrement(i, binMan.Buffer, binMan.BufferSize);
                                        SteelModelChangesIncrement nextIncr = new SteelModelChangesIncrement(binMan.GetBytes());
                                        modChanges.AddChanges(nextIncr);
                                    }
                                }
                            }
                        }
                        else
                        {
                            SCAssert.Assert(false, "Trying to get unavailable, unexpected steel model version");
                        }
                    }
                    // Extra changes come after the stored ones and so are applied last. With no
                    // stored replay they are applied alone.
                    if (null != extraChangesToApply)
                    {
                        if (null != modChanges)
                            modChanges.AddChanges(extraChangesToApply);
                        else
                            modChanges = extraChangesToApply;
                    }
                    if (null != modChanges)
                    {
                        modChanges.ApplyTo(attDoc);
                    }
                    if (SteelModelFlavour.Master == flavour)
                    {
                        int nSize = steelinfo.GetExtModelLocalChangesIncrementSize();
                        if (nSize > 0)
                        {
                            using (MarshalBufferManager binMan = new MarshalBufferManager(nSize))
                            {
                                bool bSucceededMarshalCall = steelinfo.GetExtModelLocalChangesIncrement(binMan.Buffer, nSize);
                                SteelModelChangesIncrement modChangesNextInc = new SteelModelChangesIncrement(binMan.GetBytes());
                                attDoc.ModelChanges = modChangesNextInc;
                            }
                        }
                    }
                }
            }

            return attDoc;
        }

        /// <summary>
        /// Does nothing unless SteelModelInfo holds a model id. When the document already has an
        /// attachment with the same id, it also does nothing. On success it registers the
        /// attachment in both maps, clears the detached map and pending changes, and raises
        /// AttachmentsLoaded.
        /// </summary>
        internal void LoadAttachedModel(Document doc, SteelModelFlavour flavour, int nNumLastSTCChanges, SteelModelChangesIncrement extraChangesToApply = null)
        {
            if (GetAttachmentFileInfo(doc, out string strExtModelId, out string strDestinationPath))
            {
                SteelAttDocument attDoc = GetAttachments(doc);
                if (null == attDoc)
                {
                    attDoc = BuildAttachment(doc, flavour, strDestinationPath, nNumLastSTCChanges,
                                             extraChangesToApply);
                    if (null != attDoc)
                    {
                        _attachedModels.Add(doc, attDoc);
                        _detachedModels.Clear();
                        // Add throws if this CAD database pointer is already mapped to a document.
                        _cadDb2RvtDoc.Add(attDoc.Db.CADDatabase.Internal, doc);

                        SteelDwgServices.Instance.Changes.ClearChanges(doc);

                        if (null != AttachmentsLoaded)
                            AttachmentsLoaded(attDoc);
                    }
                    else
                    {
                        SCAssert.Assert(false, "Missing ext model info in revit");
                    }
                }
                else if (attDoc.ExtModelId != strExtModelId)
                {
                    SCAssert.Assert(false, "We have attachments when we should not have");
                }
            }
        }

        /// <summary>
        /// Unregisters the attachment and clears its pending changes. In the primary process it
        /// also keeps the attachment in the detached map so RelinkExtModel can restore it, and,
        /// with bRemoveFromRevit, resets the document's SteelModelInfo. Nothing happens if the
        /// document has no attachment. The model is not closed here; CloseAttachedModel does that.
        /// </summary>
        internal void UnlinkExtModel(SteelAttDocument att, bool bRemoveFromRevit)
        {
            SteelAttDocument docAtt = GetAttachments(att.RvtDoc);
            if (null != docAtt)
            {
                SCAssert.Assert(att == docAtt, "Removing incorrect external model");
                SteelDwgServices.Instance.Changes.ClearChanges(att.RvtDoc);
                _attachedModels.Remove(att.RvtDoc);
                bool bPrimary = Rvt.Steel.SteelModelManager.GetInstance().IsPrimaryProcess();
                if (bPrimary)
                {
                    _detachedModels.Add(att.RvtDoc, att);
                }
                if (null != att.Db && null != att.Db.CADDatabase)
                {
                    _cadDb2RvtDoc.Remove(att.Db.CADDatabase.Internal);
                }

                if (bPrimary && bRemoveFromRevit)
                {
                    SteelModelInfo steelinfo = SteelModelInfo.Instance(att.RvtDoc);
                    steelinfo.Reset(att.RvtDoc);
                }
            }
        }

        /// <summary>
        /// Reverses UnlinkExtModel. If the document already has an attachment it only asserts.
        /// Otherwise it registers the attachment in both maps, clears the detached map, and writes
        /// the model id back into SteelModelInfo.
        /// </summary>
        internal void RelinkExtModel(SteelAttDocument att)
        {
            SteelAttDocument docAtt = GetAttachments(att.RvtDoc);
            if (null != docAtt)
            {
                SCAssert.Assert(false, "Trying to reconnect second ext model to a document");
            }
            else
            {
                _attachedModels.Add(att.RvtDoc, att);
                _cadDb2RvtDoc.Add(att.Db.CADDatabase.Internal, att.RvtDoc);
                _detachedModels.Clear();
                SteelModelInfo steelinfo = SteelModelInfo.Instance(att.RvtDoc);
                steelinfo.ExtModelId = att.ExtModelId;
            }
        }

        /// <summary>
        /// AttachmentsClosing is raised before unlinking so handlers still find the attachment
        /// through GetAttachments. The temp path is read first because the attachment is
        /// unregistered next. SteelModelInfo is kept (bRemoveFromRevit is false), and the temp file
        /// is deleted, with a failure only asserted.
        /// </summary>
        internal void CloseAttachedModel(Document doc)
        {
            SteelAttDocument attDoc = GetAttachments(doc);
            if (null != attDoc)
            {
                if (null != AttachmentsClosing)
                    AttachmentsClosing(attDoc);
                string strFilePath = attDoc.ExtModelFilePath;
                UnlinkExtModel(attDoc, false);
                SteelDwgServices.Instance.CloseDwg(attDoc);
                SteelDwgServices.Instance.Changes.ClearChanges(doc);
                if (File.Exists(strFilePath))
                {
                    try
                    {
                        File.Delete(strFilePath);
                    }
                    catch (Exception e)
                    {
                        SCAssert.Assert(false, "Unable to erase dwg temporary file", e);
                    }
                }
            }
        }

        /// <summary>
        /// The attachment is registered before LoadDwg, so if loading fails CloseAttachedModel can
        /// find and remove it. The CAD pointer map is filled only after a successful load. The
        /// return value is the loaded model id, or empty on failure or when the document already
        /// had an attachment.
        /// </summary>
        internal string RegisterExtModel(Rvt.Document doc, string dwgFileName)
        {
            string strExtModelId = "";
            SteelAttDocument attach = GetAttachments(doc);
            if (null == attach)
            {
                attach = new SteelAttDocument(doc);
                _attachedModels.Add(doc, attach);
                _detachedModels.Clear();
                SteelModelSyncState.DocumentOpened(doc);
            }
            else
            {
                // For an already attached document, the sync state is added, the assert fires, and
                // an empty id is returned, so AttachExternalModel reports failure.
                SteelModelSyncState.Add(doc);
                SCAssert.Assert(false, "An external model is already attached to this revit model. Only one attachment is supported right now.");
                return strExtModelId;
            }

            strExtModelId = SteelDwgServices.Instance.LoadDwg(attach, dwgFileName, "");

            if (!String.IsNullOrWhiteSpace(strExtModelId))
            {
                attach.ExtModelId = strExtModelId;

                SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
                steelinfo.ExtModelId = strExtModelId;

                _cadDb2RvtDoc.Add(attach.Db.CADDatabase.Internal, doc);

                if (null != AttachmentsLoaded)
                    AttachmentsLoaded(attach);
            }
            else
            {
                // The message box blocks until it is dismissed; cleanup follows.
                System.Windows.Forms.MessageBox.Show("Revit model extension error: Unable to load selected model.");
                CloseAttachedModel(doc);
            }

            return strExtModelId;
        }

        /// <summary>
        /// Runs every queued task first so the saved data includes their results. It then stores
        /// the Master model data and persists or drops the local increment. Any exception gives
        /// false. A document without an attachment returns true.
        /// </summary>
        internal bool SaveAttachedModel(Document doc)
        {
            bool bSuccess = true;
            SteelAttDocument attach = GetAttachments(doc);
            if (null != attach)
            {
                TasksQueue tasks = attach.Tasks;
                if (tasks.Any())
                {
                    ExecuteAllTasks(doc);
                }
                string extModelId = attach.ExtModelId;
                try
                {
                    SaveModelData2Rvt(doc, SteelModelFlavour.Master);
                    SaveIncrementalChanges(doc);
                }
                catch (System.Exception e)
                {
                    SCAssert.Assert(false, "Error saving attachments", e);
                    bSuccess = false;
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Success depends only on SteelModelInfo having a non-blank model id. The path is the temp
        /// folder plus a new GUID plus ".dwg", and it tries up to three names that do not exist
        /// yet. If all three exist, it asserts but still returns true with the last path.
        /// </summary>
        internal bool GetAttachmentFileInfo(Document doc, out string strExtModelId, out string strFullFilePath)
        {
            bool bSuccess = false;
            strExtModelId = "";
            strFullFilePath = "";

            SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
            if (null != steelinfo)
            {
                strExtModelId = steelinfo.ExtModelId;
            }

            if (!String.IsNullOrWhiteSpace(strExtModelId))
            {
                string strPath = Path.GetTempPath();
                int nMaxTries = 3;
                for (string strFileName; nMaxTries > 0; --nMaxTries)
                {
                    strFileName = Guid.NewGuid().ToString();
                    strFullFilePath = strPath + strFileName + ".dwg";
                    if (!File.Exists(strFullFilePath))
                        break;
                }

                SCAssert.Assert(nMaxTries > 0, "Unable to create unique temporary dwg name");
                bSuccess = true;
            }
            return bSuccess;
        }

        /// <summary>
        /// Saves the attachment to a temporary file that is disposed after use, reads back its
        /// bytes and MD5, and stores both in SteelModelInfo for the flavour. Nothing is stored when
        /// the save yields no path or the read gives no data or hash.
        /// </summary>
        internal void SaveModelData2Rvt(Document doc, SteelModelFlavour flavour)
        {
            SteelAttDocument att = Instance.GetAttachments(doc);
            if (null != att)
            {
                SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
                if (null != steelinfo)
                {
                    using (TemporaryFile dwgFile = SteelDwgServices.SafeSaveDwg(att))
                    {
                        if (!String.IsNullOrWhiteSpace(dwgFile.FilePath))
                        {
                            byte[] bin = null;
                            string md5 = String.Empty;
                            SteelModelUtilities.GetModelDataFromFile(dwgFile.FilePath, out bin, out md5);
                            if (null != bin && !String.IsNullOrEmpty(md5))
                            {
                                using (MarshalBufferManager binMan = new MarshalBufferManager(bin))
                                {
                                    steelinfo.SetExtModelData(flavour, binMan.Buffer, binMan.BufferSize, md5);
                                }
                            }
                        }
                        else
                        {
                            SCAssert.Assert(false, "Error saving attached dwg file: " + att.ExtModelId);
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Expects every change to be applied already, as SaveAttachedModel ensures by running
        /// tasks first. For workshared or cloud documents the attachment's ModelChanges is stored
        /// as the local increment, and a null or empty increment resets it. Other documents simply
        /// drop ModelChanges.
        /// </summary>
        private void SaveIncrementalChanges(Document doc)
        {
            SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
            if (null != steelinfo)
            {
                SteelAttDocument att = Instance.GetAttachments(doc);
                SCAssert.Assert(att != null);
                if (att == null)
                    return;
                SCAssert.Assert(false == SteelDwgServices.Instance.Changes.AnyChanges(att.ExtModelId),
                    "We have unsaved and unapplied changes ");

                //Reset Attachment changes always locally. For the case of shared, we always reset the automatical modifications.
                if (doc.IsWorkshared || doc.IsModelInCloud)
                {
                    SteelModelChangesIncrement nextInc = att.ModelChanges;
                    if (null != nextInc)
                    {
                        byte[] bin = nextInc.GetBinaryData();
                        if (null != bin && 0 != bin.Length)
                        {
                            using (MarshalBufferManager binMan = new MarshalBufferManager(bin))
                            {
                                steelinfo.SetExtModelLocalChangesIncrement(nextInc.Id, binMan.Buffer, binMan.BufferSize);
                            }
                        }
                        else
                        {
                            steelinfo.ResetLocalIncrementalChanges();
                        }
                    }
                    else
                    {
                        steelinfo.ResetLocalIncrementalChanges();
                    }
                }
                else
                {
                    att.ModelChanges = null;
                }
            }
        }

        /// <summary>
        /// Brings the attachment up to the central model during a sync. Nothing happens unless the
        /// stored increment count exceeds nAlreadySyncdChanges. It saves the resolved local
        /// changes, closes the current attachment, and collects the new increments. It then reloads
        /// the Workset flavour with those as extras, saves the result, and replays the local
        /// increment. Example: 5 stored and 3 already synced collects increments 3 and 4; if the
        /// Workset data is missing, increments 0 to 2 are also replayed from storage.
        /// </summary>
        internal bool ReloadLatest(Rvt.Document doc, string strCentralExtModelId, int nAlreadySyncdChanges)
        {
            bool bSucceded = false;
            {
                SteelModelSyncState state = SteelModelSyncState.Instance(doc);
                if (null != state)
                    state.DuringSTC = true;
            }
            SteelModelInfo steelinfoAfter = SteelModelInfo.Instance(doc);
            if (null != steelinfoAfter)
            {
                SteelDwgServices swc = SteelDwgServices.Instance;
                int nNumChangesIncr = steelinfoAfter.GetExtModelChangesIncrementsCount();
                bool bReloadRequired = nNumChangesIncr > nAlreadySyncdChanges;
                if (bReloadRequired)
                {
                    steelinfoAfter.ExtModelId = strCentralExtModelId;
                    SteelAttDocument att = Instance.GetAttachments(doc);
                    SteelModelChangesIncrement myLocalChanges = null;
                    bool bCreateNew = true;
                    if (null != att)
                    {
                        bCreateNew = false;
                        myLocalChanges = att.ModelChanges;
                        att.ModelChanges = null;
                        if (null != myLocalChanges)
                        {
                            myLocalChanges.ResolveChanges(doc, false);
                            byte[] bin = myLocalChanges.GetBinaryData();
                            if (null != bin)
                            {
                                using (MarshalBufferManager binMan = new MarshalBufferManager(bin))
                                {
                                    steelinfoAfter.SetExtModelLocalChangesIncrement(myLocalChanges.Id, binMan.Buffer,
                                                 binMan.BufferSize);
                                }
                            }
                            else
                            {
                                steelinfoAfter.ResetLocalIncrementalChanges();
                            }
                        }
                        else
                        {
                            steelinfoAfter.ResetLocalIncrementalChanges();
                        }
                        // Closing unregisters the attachment and deletes its temp file, so
                        // LoadAttachedModel below builds a new one instead of returning early.
                        CloseAttachedModel(doc);
                    }
                    SteelModelChangesIncrement extChanges = new SteelModelChangesIncrement();
                    for (int i = nAlreadySyncdChanges; i < nNumChangesIncr; ++i)
                    {
                        int nBufSize = steelinfoAfter.GetExtModelChangesIncrementSize(i);
                        if (0 < nBufSize)
                        {
                            using (MarshalBufferManager binMan = new MarshalBufferManager(nBufSize))
                            {
                                if (steelinfoAfter.GetExtModelChangesIncrement(i, binMan.Buffer, binMan.BufferSize))
                                {
                                    SteelModelChangesIncrement nextIncr = new SteelModelChangesIncrement(binMan.GetBytes());
                                    extChanges.AddChanges(nextIncr);
                                }
                            }
                        }
                    }

                    // The static open flag is raised before the workset reload and lowered only
                    // after the local increment has been replayed. Anything that reads it while
                    // the model is being rebuilt sees an open in progress. If LoadAttachedModel
                    // throws or yields no attachment, the flag is lowered again.
                    SteelModelSyncState.DuringOpen = true;
                    try
                    {
                        LoadAttachedModel(doc, SteelModelFlavour.Workset, nAlreadySyncdChanges, extChanges);
                    }
                    catch
                    {
                        SteelModelSyncState.DuringOpen = false;
                        throw;
                    }
                    att = Instance.GetAttachments(doc);
                    if (null != att)
                    {
                        att.NewlyCreated = bCreateNew;
                        // The Workset data is stored right after the reload, before the local
                        // increment is reapplied.
                        SaveModelData2Rvt(doc, SteelModelFlavour.Workset);
                        myLocalChanges = null;
                        int nSize = steelinfoAfter.GetExtModelLocalChangesIncrementSize();
                        if (nSize > 0)
                        {
                            using (MarshalBufferManager binMan = new MarshalBufferManager(nSize))
                            {
                                bool bSucceededMarshalCall = steelinfoAfter.GetExtModelLocalChangesIncrement(binMan.Buffer, nSize);
                                myLocalChanges = new SteelModelChangesIncrement(binMan.GetBytes());
                            }
                        }
                        if (null != myLocalChanges)
                        {
                            myLocalChanges.ApplyTo(att);
                        }
                        SteelModelSyncState.DuringOpen = false;
                        SteelDwgServices.Instance.Changes.ClearChanges(doc);
                        att.ModelChanges = null;
                        Rvt.Steel.SteelModelManager.GetInstance().ClearSubElementsCacheForExternalEntities(doc, new List<Guid>());
                        att.SubelementsInfo.ResetAll();
                        Rvt.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, new HashSet<ElementId>(), new HashSet<ElementId>());
                    }
                    else
                    {
                        SteelModelSyncState.DuringOpen = false;
                        SCAssert.Assert(false, "Reopen Steel model failed");
                    }
                    if (null != att)
                    {
                        // The local increment read back from storage becomes the attachment's
                        // ModelChanges again, so the next save or check-in carries it.
                        att.ModelChanges = myLocalChanges;
                        bSucceded = true;
                    }
                    else
                    {
                        SCAssert.Assert(false, "STC failed");
                    }
                }
            }
            return bSucceded;
        }


        /// <summary>
        /// Drains the queue, moves the attachment's ModelChanges into storage after resolving it,
        /// and detaches it from the attachment. An increment with no changes, or no increment at
        /// all, resets the stored local changes. Returns true only when there were local changes to
        /// store.
        /// </summary>
        internal bool PrepareForCheckin(Document doc)
        {
            bool bSucceded = false;
            SteelModelInfo steelinfoBefore = SteelModelInfo.Instance(doc);
            if (null != steelinfoBefore)
            {
                SteelAttDocument att = Instance.GetAttachments(doc);
                if (null != att)
                {
                    ExecuteAllTasks(doc);
                    var tasks = att.Tasks;
                    if (null != tasks && tasks.Any())
                    {
                        SCAssert.Assert(false, "We should not have queued tasks at this point");
                    }
                    SteelModelChangesIncrement localChanges = att.ModelChanges;
                    att.ModelChanges = null;
                    if (null != localChanges)
                    {
                        if (localChanges.AnyChanges())
                        {
                            bSucceded = true;
                            localChanges.ResolveChanges(doc, false);
                            byte[] bin = localChanges.GetBinaryData();
                            if (null != bin)
                            {
                                using (MarshalBufferManager binMan = new MarshalBufferManager(bin))
                                {
                                    steelinfoBefore.SetExtModelLocalChangesIncrement(localChanges.Id, binMan.Buffer,
                                                 binMan.BufferSize);
                                }
                            }
                            else
                            {
                                steelinfoBefore.ResetLocalIncrementalChanges();
                            }
                        }
                        else
                        {
                            steelinfoBefore.ResetLocalIncrementalChanges();
                        }
                        att.ModelChanges = null;
                    }
                    else
                    {
                        steelinfoBefore.ResetLocalIncrementalChanges();
                    }
                }
            }
            return bSucceded;
        }

        /// <summary>
        /// After check-in, stores the attachment's current model as Workset data; a document
        /// without info or attachment is left unchanged.
        /// </summary>
        internal void CheckinEnded(Document doc)
        {
            SteelModelInfo steelinfo = SteelModelInfo.Instance(doc);
            if (null != steelinfo)
            {
                SteelAttDocument att = Instance.GetAttachments(doc);
                if (null != att)
                {
                    SaveModelData2Rvt(doc, SteelModelFlavour.Workset);
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary instead of removing entries while enumerating, which would
        /// throw. Iterating does not hash the keys, so this still works when lookups with an
        /// invalid Document fail. The CAD pointer map and the detached map are left as they are.
        /// </summary>
        internal void RemoveInvalidAttachementsEntries()
        {
            Dictionary<Document, SteelAttDocument> newAttachedModels = new Dictionary<Document, SteelAttDocument>();
            foreach (KeyValuePair<Document, SteelAttDocument> kvp in _attachedModels)
            {
                if (kvp.Key.IsValidObject)
                    newAttachedModels.Add(kvp.Key, kvp.Value);
            }
            _attachedModels = newAttachedModels;
        }

        /// <summary>
        /// Restarts the debug timer that throttles Idling in debug mode.
        /// </summary>
        internal void ResetDebugTimer()
        {
            _debugTimer.Reset();
        }
    }
}
