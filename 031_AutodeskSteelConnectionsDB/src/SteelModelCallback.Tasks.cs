/*
 * Connects the host's steel model callbacks to the attached steel database kept per document by
 * SteelModelManager. Connection previews work by deep-cloning a connection's driver objects,
 * moving the clones and reporting their Revit ids as temporary elements. Family symbols created
 * along the way are recorded in dictTemporarySections. Background tasks follow a fixed order:
 * GetTaskData builds a task's bytes only once the task before it has executed, ExecuteTask
 * rebuilds a model from those bytes and serializes the resulting changes, and TaskExecuted applies
 * those bytes to the document. Buffers passed across the interface are unmanaged memory allocated
 * here and owned by the receiver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Revit.Exceptions;
using Autodesk.SteelConnectionsDB.Tasks;
using Autodesk.SteelConnectionsDB.Utils;
using SteelElementProperties = Autodesk.Revit.DB.Steel.SteelElementProperties;
using Document = Autodesk.Revit.DB.Document;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace Autodesk.SteelConnectionsDB
{
    internal partial class SteelModelCallback : Autodesk.Revit.DB.Steel.ISteelModelCallback
    {
        /// <summary>
        /// Cast to BuiltInParameter and wrapped in an ElementId, this integer keys the property
        /// change and the dependent-parameter update registered when a connection does not override
        /// its type parameters.
        /// </summary>
        private const int ConnectionTypeParametersId = -1155092;

        #region implementation of Autodesk.Revit.DB.Steel.ISteelModelCallback

        /// <summary>
        /// Clones the selected connection's driver objects, and its own object unless a tag driver
        /// is present, into model space and moves every clone that opens as a ConstructionElement.
        /// A user-defined connection clone gets the Revit type's data, and a tagged connection is
        /// rebuilt as a new rule-run object over the clones. Returns false with an empty set on any
        /// missing input, otherwise true with the Revit ids of all clones.
        /// </summary>
        public bool CreatePreviewDetailedConnection(Document document, Reference selection, out ISet<Autodesk.Revit.DB.ElementId> tempElements)
        {
            // The out set is created before any check, so callers get an empty set rather than
            // null on every early false.
            tempElements = new HashSet<Autodesk.Revit.DB.ElementId>();
            if (null == document)
                return false;
            if (null == selection)
                return false;

            // Without attachments or a Revit link there is no external database to clone from, so
            // the preview is refused.
            var att = SteelModelManager.Instance.GetAttachments(document);
            if (null == att)
                return false;

            var ext = att.RevitLink;
            if (null == ext)
                return false;

            // The selection must resolve to a connection handler and its type to a handler type;
            // the type is needed later by SetTypeInCustomConnection.
            if (!(document.GetElement(selection.ElementId) is StructuralConnectionHandler joinElem))
                return false;

            if (!(document.GetElement(joinElem.GetTypeId()) is StructuralConnectionHandlerType joinElemT))
                return false;

            var connectionIds = new List<Autodesk.AdvanceSteel.CADLink.Database.ObjectId>();
            var acadObjIds = new ObjectIdCollection();
            // Queued tasks are run before the transaction opens, so the connection object looked
            // up below is read after their execution.
            SteelModelManager.Instance.ExecuteAllTasks(document, true);
            // One transaction covers both the cloning and the section snapshot: symbols are listed
            // before Commit and again after it, and the difference is what gets stored as
            // temporary.
            using (FabricationTransaction t = new(document, false, "get connection object", true))
            {
                Autodesk.AutoCAD.DatabaseServices.Database dbAcad = HostApplicationServices.WorkingDatabase;
                if (null != dbAcad)
                {
                    // The selection is mapped to its fabrication GUID, then through the link to
                    // the external handle that locates the filer object.
                    Guid iCoreId =
                        SteelElementProperties.GetFabricationUniqueID(document, selection);
                    FilerObject fo = FilerObject.GetFilerObjectByHandle(ext.GetExtHandle(iCoreId));
                    // When no filer object is found, or it is not a passive construction object,
                    // nothing is cloned, yet the section diff still runs and the method returns
                    // true with an empty set.
                    if (null != fo)
                    {
                        if (fo is PassiveConstructionObject pco)
                        {
                            // A tag-connection driver is not cloned itself; finding one switches
                            // the code to rebuilding a rule-run object from the cloned drivers and
                            // stops the connection's own object from being cloned.
                            bool bTaggedObject = false;
                            foreach (var drv in pco.Drivers)
                            {
                                FilerObject rv = FilerObject.GetFilerObject(drv);
                                if (null != rv)
                                {
                                    if (rv.IsKindOf(FilerObject.eObjectType.kTagConnection))
                                        bTaggedObject = true;
                                    else
                                    {
                                        // Each non-tag driver contributes its AutoCAD
                                        // representation id, which is what DeepCloneObjects works
                                        // on.
                                        ObjectId id = GetAcadReprId(dbAcad, rv);
                                        acadObjIds.Add(id);
                                        
                                    }
                                }
                            }
                            // The connection's representation id is read in both cases, but it
                            // joins the clone list only when no tag driver was seen.
                            ObjectId iconId = GetAcadReprId(dbAcad, pco);
                            if (!bTaggedObject)
                                acadObjIds.Add(iconId);

                            ObjectId idModelSpace = SymbolUtilityServices
                                .GetBlockModelSpaceId(dbAcad);

                            // DeepCloneObjects copies every collected id into model space and
                            // fills map with one pair per source id; the final argument asks for
                            // translation not to be deferred.
                            IdMapping map = new IdMapping();
                            dbAcad.DeepCloneObjects(acadObjIds, idModelSpace, map,
                                false);
                            using (Autodesk.AdvanceSteel.DocumentManagement.Document af = DocumentManager.GetCurrentDocument())
                            {
                                using (OpenDatabase ad = af.CurrentDatabase)
                                {
                                    foreach (ObjectId item in acadObjIds)
                                    {
                                        // Each source id is looked up in map, and the pointer held
                                        // in the pair's Value is wrapped as an Advance Steel
                                        // ObjectId so its handle can be resolved to a filer object
                                        // id in the current database.
                                        IdPair pair = map[item];

                                        var cloneIdPtr = pair.Value.OldIdPtr;

                                        var clonedId = new
                                            Autodesk.AdvanceSteel.CADLink.Database.ObjectId(cloneIdPtr);
                                        // A clone that opens as a ConstructionElement is then
                                        // shifted 3048000 units along X away from its source;
                                        // other clones stay in place but are still collected.
                                        var dbId = ad.getFilerObjectIdFromHandle(clonedId.Handle);

                                        // translate cloned ouput
                                        if (DatabaseManager.Open(dbId) is ConstructionElement elem)
                                        {
                                            // this moves the cloned object
                                            elem.TransformBy(Matrix3d.GetTranslation(new Vector3d(3048000, 0, 0)));
                                        }

                                        // connectionIds keeps the clones in acadObjIds order,
                                        // which is also the driver order used for a rebuilt
                                        // rule-run object.
                                        connectionIds.Add(dbId);

                                    }

                                    // For a user-defined connection instance, the clone of the
                                    // connection object is found through map[iconId] and receives
                                    // the Revit connection type's settings.
                                    if (pco is UserDefinedConnectionInstance connInst)
                                    {

                                        var connInstClonedId = new
                                            Autodesk.AdvanceSteel.CADLink.Database.ObjectId(
                                                map[iconId].Value.OldIdPtr);
                                        UserDefinedConnectionInstance clUdc =
                                            FilerObject.GetFilerObject(
                                                DatabaseManager.GetFilerObjectId(
                                                    connInstClonedId)) as
                                                UserDefinedConnectionInstance;

                                        SteelModelManager.SetTypeInCustomConnection(joinElemT, clUdc);
                                    }
                                }

                                // With a tag driver present, the original rule-run object is
                                // serialized and a new object is built from that data with the
                                // clones as drivers, then written to the database and reported as
                                // one more temporary element.
                                if (bTaggedObject && pco is UserAutoConstructionObject uco)
                                {
                                    using (IFiler da = uco.Save())
                                    {
                                        if (null != da)
                                        {
                                            // Each cloned driver is paired with the origin point
                                            // as its input point.
                                            List<Tuple<FilerObject, Point3d>> drivers =
                                                new List<Tuple<FilerObject, Point3d>>();
                                            foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId cid in
                                                     connectionIds)
                                            {
                                                FilerObject drv = FilerObject.GetFilerObject(cid);
                                                drivers.Add(new Tuple<FilerObject, Point3d>(drv,
                                                    Point3d.kOrigin));
                                            }

                                            UserAutoConstructionObject newRunType = new(
                                                uco.NewRuleTypeRunName, drivers, da, null);

                                            if (null != newRunType)
                                            {
                                                newRunType.WriteToDb();
                                                connectionIds.Add(newRunType.Id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Collects family symbols in the structural columns and framing categories,
                    // the types a connection can bring into the document.
                    var matSections =
                        new FilteredElementCollector(document).WherePasses(
                            new ElementClassFilter(typeof(FamilySymbol))).WherePasses(
                            new ElementMulticategoryFilter(new List<BuiltInCategory>
                            {
                                BuiltInCategory.OST_StructuralColumns,
                                BuiltInCategory.OST_StructuralFraming
                            }));
                    // ToList takes the id snapshot now, before Commit, so symbols added by the
                    // commit are absent from it.
                    var listSectionsBefore = matSections.Cast<FamilySymbol>().Select(
                        s => s.Id).ToList();

                    t.Commit();

                    // A fresh collector after Commit lists the current symbols; for example, ids
                    // {10, 11} before and {10, 11, 42} after store [42].
                    var allSections = (new FilteredElementCollector(document).WherePasses(
                        new ElementClassFilter(typeof(FamilySymbol))).WherePasses(
                        new ElementMulticategoryFilter(new List<BuiltInCategory>
                        {
                                BuiltInCategory.OST_StructuralColumns,
                                BuiltInCategory.OST_StructuralFraming
                        }))).Cast<FamilySymbol>().ToList();

                    // Storing by document replaces any earlier list for the same document.
                    dictTemporarySections[document] = allSections.Where(
                        s => !listSectionsBefore.Contains(s.Id)).Select(s => s.Id).ToList();
                }
            }

            // Each clone handle is mapped back to its Revit element id through the link; the set
            // drops repeated ids.
            foreach (var conId in connectionIds)
            {
                tempElements.Add(ext.GetRevitId(conId.Handle));
            }
            return true;
        }
        /// <summary>
        /// Handles a change to a connection's override flag. Without overrides, it registers a
        /// zero-valued property change under ConnectionTypeParametersId and updates dependent
        /// values; with overrides, it saves the element's parameters to its type when the type has
        /// no detailed buffer. Warnings are then flushed and their ids sent for a graphics update.
        /// </summary>
        public bool ConnectionOverrideParametersChanged(Document doc, Autodesk.Revit.DB.ElementId id)
        {
            // The gatekeeper is disposed by the using declaration on every return path, the early
            // false ones included.
            using var gatekeeper = new RvtExtWarnings.LazyFailureGatekeeper(doc);
            // A null document or invalid id returns false before any attachment is touched.
            if (null == doc || id == Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return false;
            }
            HashSet<Autodesk.Revit.DB.ElementId> listModifiedIds;
            try
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
                if (null != att)
                {
                    // A missing or failed connection returns false without flushing warnings or
                    // requesting graphics.
                    if (!(doc.GetElement(id) is StructuralConnectionHandler elem) || elem.GetFailed())
                    {
                        return false;
                    }

                    if (!elem.OverrideTypeParams)
                    {
                        RvtExtLink ext = att.RevitLink;
                        if (null != ext)
                        {
                            // The Revit id goes through the link's external handle to the external
                            // GUID; Guid.Empty means no external counterpart, which is only
                            // asserted.
                            Guid eGuid = att.RevitLink.GetExtUniqueId(ext.GetExtHandle(id));
                            if (Guid.Empty != eGuid)
                            {
                                // The old value handed to the change is a copy of the zero value,
                                // passed by reference as the constructor requires.
                                var ciPV = new IntegerParameterValue(0);
                                ParameterValue oldParamValue = ciPV.Copy();
                                ChangeInfo_BasicChange change = new ChangeInfo_PropertyChange(
                                    eGuid, new Autodesk.Revit.DB.ElementId(
                                        (Autodesk.Revit.DB.BuiltInParameter)
                                        ConnectionTypeParametersId),
                                        ref oldParamValue);

                                // The value is stored for the element only when RegisterChange
                                // accepts the change.
                                if (att.RevitChanges.RegisterChange(change))
                                {
                                    // modified params will be added to this list
                                    att.RevitChanges.StoreUiTrickParamValue(eGuid, id,
                                        ciPV);
                                }

                                // and will be inserted in the element's data buffer
                                listModifiedIds = SteelModelLibrary.Instance.
                                    UpdateDependentParamValues(doc, eGuid,
                                    (Autodesk.Revit.DB.BuiltInParameter)
                                    ConnectionTypeParametersId, ciPV);
                            }
                            else
                            {
                                SCAssert.Assert(false,
                                    "Asking to change as element that does not exist");
                            }
                        }
                    }
                    else
                    {
                        if (doc.GetElement(elem.GetTypeId()) is StructuralConnectionHandlerType jType)
                        {
                            // A buffer size of zero or less means the type holds no detailed data
                            // yet, so the element's parameters are saved into it; a positive size
                            // leaves the type untouched.
                            int dataSize = jType.GetDetailedParametersBufferSize();
                            if (dataSize <= 0)
                            {
                                SteelModelUtilities.SaveParametersToType(doc, elem);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are asserted and turned into false, which also skips the warning
                // flush and graphics update below.
                SCAssert.Assert(false, ex);
                return false; // don't escalte the error to upper layers
            }

            // The flushed warning ids replace whatever the dependent-value update returned, and
            // only these drive the graphics request.
            listModifiedIds = RvtExtWarnings.FlushWarnings(doc);

            // The update is requested only for a non-empty list, with an empty set passed as the
            // second id set.
            if (listModifiedIds.Count > 0)
            {
                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc,
                            listModifiedIds, new HashSet<Autodesk.Revit.DB.ElementId>());
            }

            return true;
        }

        /// <summary>
        /// Serializes the temporary connection's rule-run object into unmanaged memory and returns
        /// its length in bytes. It returns 0 with IntPtr.Zero for bad input, a missing link,
        /// another object kind or empty data. Memory from AllocHGlobal is not freed here, so the
        /// caller must release it with Marshal.FreeHGlobal.
        /// </summary>
        public int GetDetailedParametersBuffer(Document doc,
            Autodesk.Revit.DB.ElementId tempConnectionId, out nint detailedData)
        {
            detailedData = IntPtr.Zero;
            if (null == doc || tempConnectionId == Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                return 0;
            }
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (null == att)
            {
                return 0;
            }
            int nBufferSize = 0;
            RvtExtLink ext = att.RevitLink;
            if (null != ext)
            {
                using FabricationTransaction t = new(doc, true, "get IFiler object");
                FilerObject fo = FilerObject.GetFilerObjectByHandle(ext.GetExtHandle(tempConnectionId));
                // Objects of other kinds produce no buffer, yet the transaction is still
                // committed.
                if (null != fo && fo is UserAutoConstructionObject uaco)
                {
                    using (IFiler io = uaco.Save())
                    {
                        if (null != io)
                        {
                            // convert XStream to byte[]
                            var strStreamBuffer = new MemoryStream(20);
                            SteelModelUtilities.SaveTo(io, strStreamBuffer);
                            // ToArray copies only the bytes written to the stream, so the size
                            // reported is the length of the saved data.
                            byte[] buffer = strStreamBuffer.ToArray();
                            // For example, 1200 saved bytes give 1200 bytes allocated, 1200 copied
                            // and 1200 returned; an empty stream leaves the size at 0.
                            if (null != buffer
                                && 0 < buffer.Count()
                                )
                            {
                                nBufferSize = buffer.Length;
                                if (0 < nBufferSize)
                                {
                                    detailedData = Marshal.AllocHGlobal(nBufferSize);
                                    Marshal.Copy(buffer, 0, detailedData, nBufferSize);
                                }
                            }
                        }
                    }
                }

                t.Commit();
            }
            return nBufferSize;
        }
        /// <summary>
        /// Rejects a null document, null id or InvalidElementId, then delegates to PropagateJoint;
        /// any nonzero id it returns counts as success.
        /// </summary>
        public bool PropagateConnection(Document document, Autodesk.Revit.DB.ElementId connectionId)
        {
            if (null == document)
                return false;

            if (null == connectionId)
                return false;

            if (connectionId == Autodesk.Revit.DB.ElementId.InvalidElementId)
                return false;

            var uniqueId = StructuralConnectionsProvider.PropagateJoint(document, connectionId);
            return uniqueId != 0;
        }

        /// <summary>
        /// Builds a task's binary data only when the task before it in the queue has executed, or
        /// when it has no predecessor. It returns true when there are no attachments or the task id
        /// is unknown, and in both cases the outputs stay empty; false means the task must wait.
        /// </summary>
        public bool GetTaskData(Document doc, Guid taskId, out IntPtr taskData, out int nDataSize)
        {
            bool validTask = true;
            taskData = IntPtr.Zero;
            nDataSize = 0;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (null != att)
            {
                IASTask currentTask = att.Tasks.GetTaskById(taskId);
                if (null != currentTask)
                {
                    IASTask prevTask = att.Tasks.GetTaskBeforeId(taskId);

                    // An unexecuted predecessor blocks the task; the journal entry below records
                    // both ids.
                    if (null != prevTask)
                    {
                        if (!prevTask.Executed)
                        {
                            validTask = false;
                        }
                    }
                    else
                    {
                        // it should be the only task in queue
                        if (att.Tasks.Peek() != currentTask)
                        {
                            SCAssert.Assert(false, "error in tasks queue");
                        }
                    }

                    if (validTask)
                    {
                        // The stopwatch exists only when auditing is enabled, and the same flag
                        // guards Stop.
                        Stopwatch watch = null;
                        if (SteelDwgSettingsManager.Instance.EnableAudit)
                            watch = Stopwatch.StartNew();
                        currentTask.BuildTaskData();
                        // Data is copied only when BuildTaskData produced a closure; with a null
                        // closure or an empty buffer, taskData stays IntPtr.Zero and the size is 0
                        // or the empty length.
                        if (null != currentTask.Closure)
                        {
                            var buffer = currentTask.BinaryData;
                            nDataSize = buffer.Length;
                            if (0 < nDataSize)
                            {
                                taskData = MarshalBufferManager.Bytes2Buffer(buffer);
                            }
                        }
                        if (SteelDwgSettingsManager.Instance.EnableAudit)
                        {
                            watch.Stop();
                            ApplicationUtilities.WriteJournalComment(
                                $"Cyborg: Closure calculation: {watch.ElapsedMilliseconds} milliseconds"
                                );
                        }
                    }
                    else
                    {
                        // The journal records which earlier task blocked this one.
                        var id = Guid.Empty;
                        if (null != prevTask)
                        {
                            id = prevTask.Id;
                        }
                        ApplicationUtilities.WriteJournalComment(
                            $"Cyborg: Closure calculation for taskId = {currentTask.Id} denied due to previous task = {id} not applied"
                            );
                    }
                }
            }

            return validTask;
        }

        /// <summary>
        /// Runs a task from its serialized data. It expects the document to have no attachment,
        /// attaches an empty external model, rebuilds the changes from the bytes, and applies the
        /// closure and then the changes. The resulting steel changes and warnings are serialized
        /// into taskResult, the graphics cache is rebuilt for changed elements, and the model is
        /// closed. Cancellation is checked between stages, and on any abandonment the result stays
        /// empty.
        /// </summary>
        public void ExecuteTask(Document docSource, Guid taskId, System.IntPtr taskData, int nDataSize,
                                out System.IntPtr taskResult, out int nTaskResultSize)
        {
            Stopwatch watch = null;
            if (SteelDwgSettingsManager.Instance.EnableAudit)
                watch = Stopwatch.StartNew();

            taskResult = IntPtr.Zero;
            nTaskResultSize = 0;


            // A zero data size is only asserted; no attachment is made and the result stays empty.
            if (!WorkerProgressNotifier.IsCalculationCancelled())
            {
                if (0 < nDataSize)
                {
                    // StartBeating is paired with StopBeating below; both catch clauses swallow
                    // their exceptions, so StopBeating is still reached after a cancellation or
                    // failure.
                    SteelHeart.Instance.StartBeating();
                    try
                    {
                        SteelAttDocument att = SteelModelManager.Instance.GetAttachments(docSource);
                        if (null == att)
                        {
                            // Attachment is made with an empty second argument, and the
                            // attachments are read again once it succeeds.
                            bool result = SteelModelManager.Instance.AttachExternalModel(docSource, "");
                            if (result)
                            {
                                try
                                {
                                    att = SteelModelManager.Instance.GetAttachments(docSource);
                                    ChangesFromRvt ch = new ChangesFromRvt(docSource);

                                    // The bytes are loaded into ch first because the lines after
                                    // it read RvtExtAssoc, Closure and the default material from
                                    // ch.
                                    ch.BinaryData = MarshalBufferManager.Buffer2Bytes(taskData, nDataSize);
                                    att.RevitLink = new RvtExtLink_Frozen(docSource, ch.RvtExtAssoc);
                                    // set then in the document attachments
                                    SCAssert.Assert(null != ch.Closure, "SteelWorker: missing closure");
                                    att.DefProvider.DefaultMaterial = ch.DefaultSteelMaterial;
                                    att.DefProvider.DefaultMaterialId = ch.DefaultSteelMaterialId;

                                    // Applying the closure fills the fresh model; pending steel
                                    // changes are then cleared so that GetChanges later reports
                                    // only what ch.Execute produced.
                                    using (SteelModelChangesIncrement incr = new SteelModelChangesIncrement(ch.Closure))
                                    {
                                        incr.ApplyTo(att);
                                        SteelDwgServices.Instance.Changes.ClearChanges(att.ExtModelId);

                                        if (!WorkerProgressNotifier.IsCalculationCancelled())
                                        {
                                            // A new warning list collects warnings during
                                            // execution; it is copied into the result and set back
                                            // to null afterwards.
                                            RvtExtWarnings.MemoryWarnings = new MemoryWarningsList();
                                            ch.Execute(true);

                                            if (!WorkerProgressNotifier.IsCalculationCancelled())
                                            {
                                                ChangesFromExt changes = SteelDwgServices.Instance.Changes;
                                                RevitUpdater rvu = new RevitUpdater(docSource);
                                                // The updater collects changed Revit elements now;
                                                // GetChangedRvtIds reads them later for the graphics
                                                // rebuild.
                                                rvu.CollectChangedElements();

                                                byte[] buffer = null;
                                                // Null steel changes are only asserted, so buffer
                                                // stays null and the result size stays 0.
                                                var steelChanges = changes.GetChanges(att.ExtModelId);
                                                if (null != steelChanges)
                                                {
                                                    Console.WriteLine($"\n steel task exec, with changes: {ch.Id}, {ch.Description}");
                                                    using (SteelModelChangesIncrement2 chIncr =
                                                        new SteelModelChangesIncrement2(steelChanges))
                                                    {
                                                        // Changes are resolved against the document, then
                                                        // cleared so that they are not reported again.
                                                        chIncr.ResolveChanges(att.RvtDoc, false);
                                                        changes.ClearChanges(att.ExtModelId);
                                                        MemoryWarningsList memW = RvtExtWarnings.MemoryWarnings;
                                                        if (null != memW)
                                                        {
                                                            // The warnings are copied into a new list, so
                                                            // resetting the shared list to null later leaves the
                                                            // result unchanged.
                                                            chIncr.Warnings = new MemoryWarningsList(memW);
                                                        }
                                                        else
                                                        {
                                                            chIncr.Warnings = null;
                                                        }
                                                        buffer = chIncr.GetBinaryData();
                                                    }
                                                }
                                                else
                                                {
                                                    Console.WriteLine($"\n steel task exec, no changes: {ch.Id}, {ch.Description}");
                                                    SCAssert.Assert(false,
                                                                    "why don't we have any changes? we need to always call TaskComplete");
                                                }

                                                // The serialized increment becomes the task result
                                                // in unmanaged memory; an empty array leaves
                                                // taskResult at IntPtr.Zero with size 0.
                                                if (null != buffer)
                                                {
                                                    nTaskResultSize = buffer.Length;
                                                    if (0 < nTaskResultSize)
                                                    {
                                                        taskResult = MarshalBufferManager.Bytes2Buffer(buffer);
                                                    }
                                                }

                                                if (!WorkerProgressNotifier.IsCalculationCancelled())
                                                {
                                                    var changedIds = rvu.GetChangedRvtIds();
                                                    // Graphics work runs only when elements changed: the
                                                    // cache is cleared, each changed id is paired with
                                                    // its external GUID, and the cache is rebuilt from
                                                    // those pairs.
                                                    if (null != changedIds && changedIds.Any())
                                                    {
                                                        // change modified, recalculation graphics is required
                                                        Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().
                                                            ClearSubElementsCacheForExternalEntities(docSource, new List<Guid>());
                                                        // Ids without an external GUID are asserted and left
                                                        // out of the rebuild map.
                                                        var outIds =
                                                            new Dictionary<Autodesk.Revit.DB.ElementId, Guid>();
                                                        foreach (var id in changedIds)
                                                        {
                                                            var outId = att.RevitLink.GetExtUniqueId(id);
                                                            if (Guid.Empty != outId)
                                                            {
                                                                outIds.Add(id, outId);
                                                            }
                                                            else
                                                            {
                                                                SCAssert.Assert(false,
                                                                  "Revit Steel Worker: missing external corresponfing id");
                                                            }
                                                        }

                                                        Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().
                                                            RebuildSteelSubelementsGraphicsCache(
                                                            docSource, outIds
                                                            );
                                                    }
                                                }
                                                else
                                                    ApplicationUtilities.WriteJournalComment(
                                                        "Cyborg: Task cancelled - abandoning before graphics calculation"
                                                        );
                                            }
                                            else
                                                ApplicationUtilities.WriteJournalComment(
                                                    "Cyborg: Task cancelled - abandoning after changes executed"
                                                    );
                                            // The shared warning list is reset once results are
                                            // collected, so later code does not add to it.
                                            RvtExtWarnings.MemoryWarnings = null;
                                        }
                                        else
                                            ApplicationUtilities.WriteJournalComment(
                                                "Cyborg: Task cancelled - abandoning after work model setup"
                                                );
                                    }
                                }
                                catch (BackgroundTaskCancelledException)
                                {
                                    // cancelled, don't do anything
                                    ApplicationUtilities.WriteJournalComment(
                                        "Cyborg: Task cancelled by BackgroundTaskCancelledException"
                                        );
                                }
                                catch (Exception)
                                {
                                    // cancelled, don't do anything
                                    ApplicationUtilities.WriteJournalComment(
                                        "Cyborg: Task cancelled by generic exception"
                                        );
                                }

                                // The attached model is closed after the inner try whether
                                // execution completed, was cancelled or failed.
                                SteelModelManager.Instance.CloseAttachedModel(docSource);
                            }

                            // A null attachment here means attaching failed or produced no
                            // attachments; it is only asserted.
                            if (null == att)
                            {
                                SCAssert.Assert(false, "SteelWorker: failed to attach AS dwg");
                            }
                        }
                        else
                        {
                            // An existing attachment is only asserted; the task is not run and the
                            // result stays empty.
                            SCAssert.Assert(false, "SteelWorker: should not have attachment here");
                        }
                    }
                    catch (BackgroundTaskCancelledException)
                    {
                        // cancelled, don't do anything
                        SteelModelManager.Instance.CloseAttachedModel(docSource);
                        // A cancellation outside the inner try also closes the attached model; the
                        // generic catch below does not close it.
                        ApplicationUtilities.WriteJournalComment(
                            "Cyborg: Task cancelled by BackgroundTaskCancelledException"
                            );
                    }
                    catch (Exception)
                    {
                        // task cancelled, don't do anything
                        ApplicationUtilities.WriteJournalComment(
                            "Cyborg: Task cancelled by generic exception"
                            );
                    }

                    SteelHeart.Instance.StopBeating();
                }
                else
                {
                    SCAssert.Assert(false, "Cannot execute task with missing information!");
                }
            }
            else
                ApplicationUtilities.WriteJournalComment(
                    "Cyborg: Task cancelled - abandoning before start"
                    );

            // The timing covers the whole call, including runs abandoned before the start.
            if (SteelDwgSettingsManager.Instance.EnableAudit)
            {
                watch.Stop();
                ApplicationUtilities.WriteJournalComment(
                    $"Cyborg: Task execution: {watch.ElapsedMilliseconds} milliseconds"
                    );
            }
        }
        /// <summary>
        /// Applies the bytes produced by ExecuteTask to the document for taskId. A positive size
        /// rebuilds the increment from the buffer; a size of 0 or less applies an empty increment.
        /// The set of ids whose graphics are already updated and the geometry history data are
        /// passed to Apply unchanged.
        /// </summary>
        public void TaskExecuted(Document doc, Guid taskId, int nDataSize, IntPtr taskData,
            ISet<Autodesk.Revit.DB.ElementId> rvtIdsForWhichGraphicsIsAlreadyUpdated,
            IList<Autodesk.Revit.DB.Steel.SteelElementGeometryHistoryData> geomData)
        {
            SteelModelChangesIncrement2 incr = null;
            if (nDataSize > 0)
            {
                incr = new SteelModelChangesIncrement2(MarshalBufferManager.Buffer2Bytes(taskData, nDataSize));
            }
            else
            {
                incr = new SteelModelChangesIncrement2();
            }
            incr.Apply(doc, taskId, rvtIdsForWhichGraphicsIsAlreadyUpdated, geomData);
        }


        /// <summary>
        /// Returns false when the document has no attachments; otherwise the attachments decide.
        /// </summary>
        public bool IsElementCalculating(Document doc, Autodesk.Revit.DB.ElementId id)
        {
            bool bCalcElement = false;

            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (null != att)
            {
                bCalcElement = att.IsElementCalculating(id);
            }
             
            return bCalcElement;
        }

        /// <summary>
        /// The pending-changes check runs only when the element is not already calculating, and
        /// only when attachments exist.
        /// </summary>
        public bool IsElementAboutToBeCalculated(Document document, Autodesk.Revit.DB.ElementId elemId)
        {
            bool isCalc = IsElementCalculating(document, elemId);
            if (!isCalc)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
                if (null != att)
                {
                    isCalc = att.RevitChanges.ElementHasPendingChanges(elemId);
                }
            }

            return isCalc;
        }

        /// <summary>
        /// Returns true only when the document, its attachments and its task list exist and the id
        /// is found in that list.
        /// </summary>
        public bool TaskExists(Document doc, Guid taskId)
        {
            bool taskOk = false;
            if (null != doc)
            {
                SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
                if (null != att
                    && null != att.Tasks)
                {
                    IASTask q = att.Tasks.GetTaskById(taskId);
                    taskOk = null != q;
                }
            }

            return taskOk;
        }
        #endregion implementation of Autodesk.Revit.DB.Steel.ISteelModelCallback
    }

}
