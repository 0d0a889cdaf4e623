/*
 * Keeps Advance Steel joint objects in step with Revit structural connection handlers. During
 * upgrade, CreateJointFromSCHUpgrade builds the joint object directly. On a type or input change,
 * ConnectionTypeOrInputChanged registers change records on the attachment document. Both paths
 * follow the same order: reject inputs with missing references, add fabrication data to inputs
 * that lack it, resolve every input to an Advance Steel object paired with the connection origin,
 * then create, update or delete the joint. Warnings are posted per element through RvtExtWarnings,
 * and flushed warnings lead to a graphical update request for the elements they name.
 */
using System;
using System.Windows;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Steel;

using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.CADAccess;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using SteelConnectionsInterfaces;


namespace Autodesk.SteelConnectionsDB
{
    internal partial class SteelModelCallback : ISteelModelCallback
    {

        #region Interface implementation 
        /// <summary>
        /// Returns true only when a joint object was built without warnings and its guid was
        /// attached to the handler. Every failure leaves the result false: an element that is not a
        /// handler, a handler that is not detailed, invalid inputs, failed fabrication data,
        /// unresolved inputs, or warnings raised while building.
        /// </summary>
        internal static bool CreateJointFromSCHUpgrade(Document doc, Element element, SteelAttDocument att)
        {
            bool result = false;
            StructuralConnectionHandler structConnectionHandler = element as StructuralConnectionHandler;

            // Elements that are not handlers, and handlers that are not detailed, return false
            // here without posting any warning.
            if (structConnectionHandler == null || !structConnectionHandler.IsDetailed())
                return result;

            // The rule is read before the inputs are validated, because it is passed to the joint
            // constructor further down.
            var connectionRule = structConnectionHandler.GetConnectionRule(doc);

            if (CheckIfConnectionInputIsValid(structConnectionHandler))
            {
                bool bSuccess = true;

                // CheckIfConnectionInputIsValid has already rejected null references, so the null
                // branch of the lambda below is not reached on this path. Fabrication data is
                // requested for all inputs, not only for the ones that lack it.
                if (!CheckIfConnectionInputHasFabrication(att, structConnectionHandler))
                {
                    // input instance has no fabrication data - we will add only a basic SCD_FabricationData element
                    IList<Reference> refs = SteelConnectionUtil.GetInputMemberInfos(structConnectionHandler);
                    List<Element> rvtObjs = refs.Select(x => x != null ? doc.GetElement(x.ElementId) : null).ToList();
                    var idList = FabricationDataHelper.AddFabricationData(doc, rvtObjs, false, true);
                    // A null or empty id list counts as failure, which skips joint creation and
                    // posts CouldNotAddFabricationDataToInputElements on the handler.
                    bSuccess = !((idList == null) || (idList.Count == 0));
                }

                bool bIsValid = false;
                if (bSuccess)
                {
                    List<Tuple<Guid, Point3d>> joinInputInfoList;
                    // When this returns false, it has already posted its own invalid-input and
                    // connection-failed warnings, so nothing more is posted here and the result
                    // stays false.
                    bIsValid = SteelModelCallback.GetInputConnectionInfo(att, structConnectionHandler, out joinInputInfoList);

                    if (bIsValid)
                    {
                        // An empty Filer is the fallback when the handler stores no connection
                        // parameters. Otherwise the stored filer is passed to the joint
                        // constructor.
                        IFiler filer = new Filer();
                        var paramJoint = SteelConnectionExtensibleStorage.ReadParameters(doc, structConnectionHandler, SteelConnectionParametersType.Connection);
                        if (paramJoint != null)
                            filer = paramJoint.Filer;

                        // Pending warnings for the handler are expected to be empty at this point.
                        // They are cleared and flushed before the joint is built, so that the
                        // later count filtered by the new guid reflects this construction.
                        SCAssert.Assert(RvtExtWarnings.CountOfAsyncWarnings(doc, structConnectionHandler.Id) == 0, "Some joint failed update was not handled");

                        RvtExtWarnings.ClearWarnings(doc, structConnectionHandler.Id);
                        RvtExtWarnings.FlushWarnings(doc, structConnectionHandler.Id);

                        List<Tuple<FilerObject, Point3d>> inputList = new List<Tuple<FilerObject, Autodesk.AdvanceSteel.Geometry.Point3d>>();
                        // An input whose object cannot be opened is skipped, apart from the
                        // assertion. The shortfall is then caught by the InputObjects count
                        // comparison below.
                        foreach (Tuple<Guid, Point3d> joinInputInfo in joinInputInfoList)
                        {
                            FilerObject asInput = SteelModelManager.Instance.GetASObject(doc, joinInputInfo.Item1);
                            if (null != asInput)
                            {
                                inputList.Add(Tuple.Create(asInput, joinInputInfo.Item2));
                            }
                            else
                            {
                                SCAssert.Assert(false, "Unable to open AS object");
                            }
                        }

                        // The new guid identifies this joint for the warning count filtered by
                        // guid, and it is also the id written to the handler's properties on
                        // success.
                        Guid guid = Guid.NewGuid();
                        UserAutoConstructionObject acObj =
                                                new UserAutoConstructionObject(connectionRule, inputList, filer, guid);

                        // Either warning condition below marks the joining as invalid. The joint
                        // object is then deleted from the database instead of being linked to the
                        // handler.
                        bool bInvalidJoiningOccured = false;
                        if (RvtExtWarnings.CountOfAsyncWarnings(doc, structConnectionHandler.Id, guid) > 0)
                        {
                            RvtExtWarnings.PostWarning(doc, element.Id, RvtExtWarnings.ConnectionFailedWarning);
                            bInvalidJoiningOccured = true;
                        }

                        // For example, with three input infos of which the constructor kept two, 2
                        // < 3 posts InvalidConnectionInputWarning on the element, and the joint is
                        // removed later.
                        if (acObj.InputObjects.Count() < joinInputInfoList.Count)
                        {
                            RvtExtWarnings.PostWarning(doc, element.Id, RvtExtWarnings.InvalidConnectionInputWarning);
                            bInvalidJoiningOccured = true;
                        }


                        var codeCheckParams = SteelConnectionExtensibleStorage.ReadParameters(doc, structConnectionHandler, SteelConnectionParametersType.CodeCheck);
                        var settingsParams = SteelConnectionExtensibleStorage.ReadParameters(doc, structConnectionHandler, SteelConnectionParametersType.Settings);

                        // Code-check and settings parameters must both be present. If either is
                        // missing, the joint keeps its default design module, filer items, efforts
                        // and torsor setting.
                        if (codeCheckParams != null && settingsParams != null)
                        {
                            ConnectionSettings settings = new ConnectionSettings();
                            settings.Load(settingsParams.Filer);
                            #region Localize Module properties
                            Dictionary<string, string> localizedModules;
                            string localizedConnectionName;
                            // The returned dictionary is looked up with the stored module name,
                            // and the value found is set as the internal module name. A stored
                            // name that is not a key leaves the module unchanged.
                            acObj.GetAvailableDesignModules(out localizedModules, out localizedConnectionName);

                            if (settings.ModuleName != null)
                            {
                                if (localizedModules.ContainsKey(settings.ModuleName))
                                    acObj.NSAModuleInternalName = localizedModules[settings.ModuleName];
                            }
                            #endregion

                            #region Write Filer
                            if (codeCheckParams.Filer != null)
                            {
                                // The module filer is read and written back under the same key,
                                // formed by joining the module name and the standard. Between the
                                // two steps, every stored code-check item with a non-null key and
                                // value is written into it.
                                var moduleFiler = acObj.SaveNSAModuleFiler(acObj.NSAModuleName + acObj.NSAModuleStandard);
                                foreach (var item in codeCheckParams.Filer.GetItems())
                                {
                                    // WriteItem takes the value first and the key second.
                                    if (item.Key != null && item.Value != null)
                                        moduleFiler.WriteItem(item.Value, item.Key);
                                }

                                acObj.LoadNSAModuleFiler(acObj.NSAModuleName + acObj.NSAModuleStandard, moduleFiler);
                            }
                            #endregion

                            // Each effort from the settings is added under the current module name
                            // and standard. Nothing here removes efforts already present on the
                            // object.
                            foreach (Effort effort in settings.Efforts)
                            {
                                acObj.AddNSAModuleEffort(acObj.NSAModuleName, acObj.NSAModuleStandard, effort);
                            }

                            // Convert.ToBoolean turns the stored setting into a bool. If the value
                            // is numeric, any non-zero value becomes true.
                            acObj.UseDetailedTorsors = Convert.ToBoolean(settings.UseDetailedTorsors);
                        }

                        if (bInvalidJoiningOccured)
                        {

                            // The built joint is removed, so no properties are attached and the
                            // method returns false.
                            acObj.DelFromDb();
                        }
                        else
                        {
                            // The handler now carries the new guid, which links it to the joint
                            // just built. The return value of this call becomes the method result.
                            result = SteelElementProperties.AddToElement(structConnectionHandler, guid, false);
                            SCAssert.Assert(result, "Failed to add steel element properties to element! Please file this as a bug.");
                        }
                    }
                }
                else
                    RvtExtWarnings.PostWarning(doc, structConnectionHandler.Id, RvtExtWarnings.CouldNotAddFabricationDataToInputElements);
            }
            else
            {
                RvtExtWarnings.PostWarning(doc, structConnectionHandler.Id, RvtExtWarnings.InvalidConnectionInputWarning);
            }

            return result;
        }

        /// <summary>
        /// Resolves each input reference to its Advance Steel object through the input's
        /// fabrication unique ID. The output list pairs the object's own unique id with one shared
        /// connection origin. A failure does not stop the loop: the list keeps the inputs that
        /// resolved and the result becomes false. Warnings for the whole document are flushed on
        /// the way out.
        /// </summary>
        internal static bool GetInputConnectionInfo(SteelAttDocument attachments, StructuralConnectionHandler structuralConnectionHandler, out List<Tuple<Guid, Point3d>> steelJointInputInfos)
        {
            bool result = true;
            steelJointInputInfos = new List<Tuple<Guid, Point3d>>();

            RvtExtLink repo = attachments.RevitLink;

            Document doc = structuralConnectionHandler.Document;
            // Each input receives this same origin, converted to a Point3d after ScaleToMM.
            Point3d origin = GeometryConversion.ToPoint(GeometryConversion.ScaleToMM(structuralConnectionHandler.GetOrigin()));


            HashSet<ElementId> extWarnings;
            // The lookups run inside a read-only fabrication transaction. Warnings posted on
            // failure are raised inside it, but they are flushed only after the transaction is
            // disposed.
            using (FabricationReadOnlyTransaction trans = new FabricationReadOnlyTransaction(doc))
            {
                IList<Reference> lstInputInfos = SteelConnectionUtil.GetInputMemberInfos(structuralConnectionHandler);

                foreach (Reference info in lstInputInfos)
                {
                    if (info != null)
                    {
                        Guid guidEle = SteelElementProperties.GetFabricationUniqueID(doc, info);

                        // Existence is checked before GetASObject is called. A missing object, for
                        // example on a model that was never pulled, fails the input without
                        // opening anything.
                        if (SteelModelManager.Instance.ObjectExists(doc, guidEle))       // if AS object exits (should exist if model has been pulled before)
                        {
                            FilerObject asObject = SteelModelManager.Instance.GetASObject(doc, guidEle);
                            if (asObject != null)
                                steelJointInputInfos.Add(Tuple.Create(asObject.GetUniqueId(), origin));
                            else
                                result = false;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                        result = false;
                }

                // Any count mismatch also fails. For example, three references with only two
                // resolved objects give 3 != 2, so the result is false.
                if (lstInputInfos.Count != steelJointInputInfos.Count)
                    result = false;

                if (!result)
                {
                    // Two warnings are posted together on the handler: invalid input and
                    // connection failed.
                    RvtExtWarnings.PostWarning(doc, structuralConnectionHandler.Id, RvtExtWarnings.InvalidConnectionInputWarning);
                    RvtExtWarnings.PostWarning(doc, structuralConnectionHandler.Id, RvtExtWarnings.ConnectionFailedWarning);
                }
            }
            // The flush covers the whole document, not only this handler. Every element id it
            // returns gets a graphical update request, with an empty second set.
            extWarnings = RvtExtWarnings.FlushWarnings(doc);
            if (extWarnings.Count > 0)
                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, extWarnings, new HashSet<ElementId>());

            return result;
        }

        /// <summary>
        /// Returns false at the first reference that is null or carries InvalidElementId. A handler
        /// with no input references counts as valid.
        /// </summary>
        internal static bool CheckIfConnectionInputIsValid(StructuralConnectionHandler structuralConnectionHandler)
        {
            bool result = true;

            IList<Reference> lstInputInfos = SteelConnectionUtil.GetInputMemberInfos(structuralConnectionHandler);
            foreach (Reference info in lstInputInfos)
            {
                if (info == null || info.ElementId == ElementId.InvalidElementId)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// True only if every input has a non-empty fabrication unique ID that opens to an Advance
        /// Steel object. The check stops at the first input that fails. As with the validity check,
        /// an empty input list returns true.
        /// </summary>
        internal static bool CheckIfConnectionInputHasFabrication(SteelAttDocument attachments, StructuralConnectionHandler structuralConnectionHandler)
        {
            bool result = true;

            RvtExtLink repo = attachments.RevitLink;

            Document doc = structuralConnectionHandler.Document;

            IList<Reference> lstInputInfos = SteelConnectionUtil.GetInputMemberInfos(structuralConnectionHandler);

            using (FabricationReadOnlyTransaction trans = new FabricationReadOnlyTransaction(doc))
            {
                foreach (Reference info in lstInputInfos)
                {
                    // A null reference is mapped to Guid.Empty, so it fails the same way as an
                    // input without fabrication data.
                    Guid guidEle = info != null ? SteelElementProperties.GetFabricationUniqueID(doc, info) : Guid.Empty;

                    if (guidEle != Guid.Empty)
                    {
                        FilerObject asObject = SteelModelManager.Instance.GetASObject(doc, guidEle);
                        if (asObject != null)
                            continue;
                    }

                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the element list from the ids, puts the document's sync state into upgrade mode,
        /// then adds fabrication data. The ids are not checked, so an id that resolves to no
        /// element adds a null entry. Success means a non-null, non-empty result list.
        /// </summary>
        public bool AddFabricationDataFromUpgrader(Document doc, ISet<ElementId> arrIds)
        {
            List<Element> rvtObjs = new List<Element>();
            foreach (ElementId id in arrIds)
                rvtObjs.Add(doc.GetElement(id));

            // The sync state is registered as opened first, because the next line sets
            // DuringSCHUpgrade on the instance for this document. The flag is not reset in this
            // method.
            SteelModelSyncState.DocumentOpened(doc);
            SteelModelSyncState.Instance(doc).DuringSCHUpgrade = true;

            // This is the only call in these methods that passes true as the third argument. The
            // other paths pass false.
            var idList = FabricationDataHelper.AddFabricationData(doc, rvtObjs, true, true);
            return !((idList == null) || (idList.Count == 0));
        }

        /// <summary>
        /// Adds fabrication data to the given elements inside a LazyFailureGatekeeper scope and
        /// returns the helper's id list as is. That list is whatever AddFabricationData returns,
        /// which may be null or empty.
        /// </summary>
        public IList<ElementId> AddFabricationData(Document doc, IList<ElementId> arrIds, bool forceExecutionOfDelayedTasks)
        {
            IList<ElementId> returnIdsList = new List<ElementId>();
            using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
            {
                List<Element> eleList = new List<Element>();
                foreach (ElementId id in arrIds)
                    eleList.Add(doc.GetElement(id));
                // When requested, all delayed tasks for the document run before the data is added,
                // so the add works on the state those tasks leave behind.
                if (forceExecutionOfDelayedTasks)
                    SteelModelManager.Instance.ExecuteAllTasks(doc, true);
                returnIdsList = FabricationDataHelper.AddFabricationData(doc, eleList, false, true);

                //Check extension warnings to update visualization for diagnostics.
                var extensibleWarnings = RvtExtWarnings.FlushWarnings(doc);
                // Warnings produced by the add are flushed while still inside the gatekeeper
                // scope. Each element they name is queued for a graphical update so its
                // diagnostics show.
                if (extensibleWarnings.Count > 0)
                {
                    Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, extensibleWarnings, new HashSet<ElementId>());
                }
            }

            return returnIdsList;
        }

        #endregion

        #region Changes
        /// <summary>
        /// Re-evaluates a connection handler after a type or input change and registers the needed
        /// delete, create or update records on the attachment document's Revit changes. Returns
        /// true when properties were removed from a plain handler, or when a detailed or custom
        /// handler had valid inputs. This holds even if its input info could not be resolved.
        /// Nothing happens if there are no attachments, there is no link, or the change came from
        /// the Advance Steel side.
        /// </summary>
        public bool ConnectionTypeOrInputChanged(Document doc, ElementId connectionId, bool bTypeChanged)
        {
            bool bResult = false;
            SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
            if (att != null)
            {
                RvtExtLink repo = att.RevitLink;
                if (repo != null)
                {
                    bool bShouldUpdate = true;

                    // An Empty guid means the connection has no linked external id. In that case
                    // the update always proceeds.
                    Guid conGuid = repo.GetExtUniqueId(connectionId);
                    if (Guid.Empty != conGuid && SteelModelSyncState.Instance(doc).ChangesFromAS.Contains(conGuid))
                    {
                        //the evaluation to add clear warnings was caused by joint changes on AS side -> no need for update 
                        bShouldUpdate = false;
                    }

                    if (bShouldUpdate)
                    {
                        using (new RvtExtWarnings.LazyFailureGatekeeper(doc))
                        {
                            StructuralConnectionHandler structuralConnectionHandler = doc.GetElement(connectionId) as StructuralConnectionHandler;
                            if (structuralConnectionHandler != null)
                            {
                                IList<Reference> lstInputInfos = SteelConnectionUtil.GetInputMemberInfos(structuralConnectionHandler);
                                // Old warnings on the connection are cleared before it is
                                // evaluated again, so only warnings from this pass remain.
                                RvtExtWarnings.ClearWarnings(doc, connectionId);

                                bool bTryShapeUpdate = false;
                                bool bIsDetailed = false;
                                bool hasOwnedProps = false;
                                bool hasCorrespAcObject = false;
                                Guid guidOwnedProps = Guid.Empty;
                                bool bIsCustom = false;

                                // Existing properties mean the handler is already linked to a
                                // joint under guidOwnedProps. The flag and guid are captured here
                                // because the plain-handler branch below nulls the properties.
                                SteelElementProperties owned_props = SteelElementProperties.GetSteelElementProperties(structuralConnectionHandler);
                                if (owned_props != null)
                                {
                                    hasOwnedProps = true;
                                    guidOwnedProps = owned_props.UniqueID;
                                }

                                // Detailed takes precedence over custom. The third branch only
                                // applies to a handler that is neither but still has properties. A
                                // plain handler without properties does nothing and returns false.
                                if (structuralConnectionHandler.IsDetailed())
                                {
                                    bIsDetailed = true;
                                }
                                else if (structuralConnectionHandler.IsCustom())
                                {
                                    bIsCustom = true;
                                }
                                else if (owned_props != null)
                                {
                                    // the joint is not detailed and has owner filer -> we will remove this data and break the connection - delete in AdvanceSteel
                                    bTryShapeUpdate = true;
                                    bResult = true;

                                    // A delete of the old joint is registered before the
                                    // properties are removed from the handler, so the handler no
                                    // longer points to it.
                                    ChangeInfo_BasicChange changeInfoRemove = new ChangeInfo_BasicChange(SteelElementChangeType.kDelete, new HashSet<Guid>() { guidOwnedProps });
                                    att.RevitChanges.RegisterChange(changeInfoRemove);
                                    SteelElementProperties.RemoveFromElement(structuralConnectionHandler);

                                    owned_props = null;
                                }

                                if (bIsDetailed || bIsCustom)
                                {
                                    if (CheckIfConnectionInputIsValid(structuralConnectionHandler))
                                    {
                                        bool bSuccess = true;

                                        // This result both controls whether fabrication data is
                                        // added and is passed into the transaction constructor.
                                        bool bConnHasFabrication = CheckIfConnectionInputHasFabrication(att, structuralConnectionHandler);

                                        List<Tuple<Guid, Point3d>> joinInputInfoList = null;

                                        using (FabricationOnlyTransaction fabricationTransaction = new FabricationOnlyTransaction(doc, bConnHasFabrication, true, true))
                                        {
                                            if (!bConnHasFabrication)
                                            {
                                                // input instance has no fabrication data - we will add only a basic SCD_FabricationData element
                                                List<Element> rvtObjs = lstInputInfos.Select(x => doc.GetElement(x.ElementId)).ToList();
                                                var idList = FabricationDataHelper.AddFabricationData(doc, rvtObjs, false, true);
                                                bSuccess = !((idList == null) || (idList.Count == 0));
                                            }

                                            if (bSuccess)
                                            {
                                                // If resolution fails, the list is set to null, so
                                                // no change is registered below. The transaction is
                                                // still committed and bResult still becomes true.
                                                if (!SteelModelCallback.GetInputConnectionInfo(att, structuralConnectionHandler, out joinInputInfoList))
                                                    joinInputInfoList = null;
                                            }
                                            fabricationTransaction.Commit();
                                        }
                                        bResult = true;
                                        if (joinInputInfoList != null)
                                        {
                                            if (hasOwnedProps)
                                            {
                                                // The properties can only be nulled in the
                                                // plain-handler branch, which never reaches this
                                                // point. So when hasOwnedProps is true here,
                                                // owned_props is still set.
                                                SCAssert.Assert(owned_props != null, "This case is not handled here");

                                                // The linked object counts as corresponding only if
                                                // it exists and is a UserDefinedConnectionInstance.
                                                if (SteelModelManager.Instance.ObjectExists(doc, guidOwnedProps))
                                                {
                                                    using (FabricationReadOnlyTransaction fabricationTransaction = new FabricationReadOnlyTransaction(doc))
                                                    {
                                                        FilerObject correspAsObj = SteelModelManager.Instance.GetASObject(doc, guidOwnedProps);
                                                        if (correspAsObj != null && correspAsObj is UserDefinedConnectionInstance)
                                                        {
                                                            hasCorrespAcObject = true;
                                                        }
                                                    }
                                                }

                                                // A custom handler whose object is a user-defined
                                                // instance gets a custom update. A detailed handler
                                                // whose object is not a user-defined instance, or is
                                                // missing, gets a standard update. For example, a
                                                // detailed handler switched to a custom type still
                                                // links to a non-user-defined object, so false !=
                                                // true and the joint is recreated.
                                                if (hasCorrespAcObject == bIsCustom)
                                                {
                                                    if (bIsCustom)
                                                    {
                                                        // The custom update carries the type's family name
                                                        // and its template definition, taken from the
                                                        // handler id.
                                                        string connectionFamilyName = CustomConnectionUtils.GetSCHTypeFamilyName(doc, structuralConnectionHandler.Id);
                                                        string connectionDefinition = CustomConnectionUtils.SaveUserConnectionTemplateDb(doc, structuralConnectionHandler.Id);

                                                        Point3d connectionOrigin = GeometryConversion.ToPoint(structuralConnectionHandler.GetOrigin());

                                                        ChangeInfo_BasicChange changeInfo = new ChangeInfo_CustomJointTypeOrInputChange(guidOwnedProps, connectionFamilyName, connectionDefinition, ref joinInputInfoList, ref connectionOrigin, structuralConnectionHandler.Id);

                                                        att.RevitChanges.RegisterChange(changeInfo);
                                                    }
                                                    else
                                                    {

                                                        // The filer built from the handler's type is passed
                                                        // by reference with the update. The override flag,
                                                        // read next, is passed alongside it.
                                                        IFiler connectionFiler = GetIFilerFromSCHType(doc, structuralConnectionHandler);

                                                        bool ownOverrides = structuralConnectionHandler.OverrideTypeParams;

                                                        List<ConnectionInputPoint> inputPoints = null;
                                                        StructuralConnectionHandlerType symbol = doc.GetElement(structuralConnectionHandler.GetTypeId()) as StructuralConnectionHandlerType;
                                                        // Input points stay null unless the handler's type
                                                        // declares input point info and the handler returns
                                                        // a non-null list. When both hold, the list is
                                                        // copied into a new List.
                                                        if (symbol != null && symbol.GetInputPointsInfo().Count() > 0)
                                                        {
                                                            // we only set input points if the type supports them
                                                            IList<ConnectionInputPoint> elemPoints = structuralConnectionHandler.GetInputPoints();
                                                            if (elemPoints != null)
                                                                inputPoints = new List<ConnectionInputPoint>(elemPoints);
                                                        }

                                                        // bTypeChanged is passed through so the update
                                                        // record shows whether the type changed or only the
                                                        // inputs.
                                                        ChangeInfo_BasicChange changeInfo = new ChangeInfo_JointTypeOrInputChange(guidOwnedProps, structuralConnectionHandler.GetConnectionRule(doc), ref joinInputInfoList, structuralConnectionHandler.Id, ref connectionFiler, bTypeChanged, ownOverrides, ref inputPoints);

                                                        att.RevitChanges.RegisterChange(changeInfo);
                                                    }
                                                }
                                                else
                                                {
                                                    //the joint becomes from attached type to non attached type and viceversa -> we need to delete and create a new one
                                                    ChangeInfo_BasicChange changeInfoRemove = new ChangeInfo_BasicChange(SteelElementChangeType.kDelete, new HashSet<Guid>() { guidOwnedProps });
                                                    att.RevitChanges.RegisterChange(changeInfoRemove);

                                                    // The handler's properties get a new guid, so the
                                                    // handler links to the joint created next. The old
                                                    // joint is removed by the delete registered just
                                                    // above.
                                                    Guid newGuid = Guid.NewGuid();
                                                    owned_props.UniqueID = newGuid;

                                                    if (bIsCustom)
                                                    {
                                                        Point3d connectionOrigin = GeometryConversion.ToPoint(structuralConnectionHandler.GetOrigin());
                                                        ChangeInfo_BasicChange changeInfo = new ChangeInfo_CreateCustomJoint(newGuid, CustomConnectionUtils.GetSCHTypeFamilyName(doc, structuralConnectionHandler.Id), CustomConnectionUtils.SaveUserConnectionTemplateDb(doc, structuralConnectionHandler.Id), ref joinInputInfoList, ref connectionOrigin, structuralConnectionHandler.Id);

                                                        att.RevitChanges.RegisterChange(changeInfo);
                                                    }
                                                    else
                                                    {
                                                        // A new standard joint is created with a null filer
                                                        // and null input points, unlike the update path,
                                                        // which passes the type filer and input points.
                                                        IFiler connectionFiler = null;
                                                        List<ConnectionInputPoint> inputPoints = null;
                                                        ChangeInfo_BasicChange changeInfo = new ChangeInfo_CreateJoint(newGuid, structuralConnectionHandler.GetConnectionRule(doc), ref connectionFiler, ref joinInputInfoList, structuralConnectionHandler.Id, ref inputPoints);
                                                        att.RevitChanges.RegisterChange(changeInfo);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Handlers that had no properties when read get new
                                                // properties carrying this guid, and a create record
                                                // is registered under it.
                                                Guid newGuid = Guid.NewGuid();
                                                if (owned_props == null)
                                                    SteelElementProperties.AddToElement(structuralConnectionHandler, newGuid, false);
                                                else
                                                    owned_props.UniqueID = newGuid;

                                                if (bIsCustom)
                                                {
                                                    Point3d connectionOrigin = GeometryConversion.ToPoint(structuralConnectionHandler.GetOrigin());
                                                    ChangeInfo_BasicChange changeInfo = new ChangeInfo_CreateCustomJoint(newGuid, CustomConnectionUtils.GetSCHTypeFamilyName(doc, structuralConnectionHandler.Id), CustomConnectionUtils.SaveUserConnectionTemplateDb(doc, structuralConnectionHandler.Id), ref joinInputInfoList, ref connectionOrigin, structuralConnectionHandler.Id);

                                                    att.RevitChanges.RegisterChange(changeInfo);
                                                }
                                                else
                                                {
                                                    IFiler connectionFiler = null;
                                                    List<ConnectionInputPoint> inputPoints = null;
                                                    ChangeInfo_BasicChange changeInfo = new ChangeInfo_CreateJoint(newGuid, structuralConnectionHandler.GetConnectionRule(doc), ref connectionFiler, ref joinInputInfoList, structuralConnectionHandler.Id, ref inputPoints);
                                                    att.RevitChanges.RegisterChange(changeInfo);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        RvtExtWarnings.PostWarning(doc, structuralConnectionHandler.Id, RvtExtWarnings.InvalidConnectionInputWarning);
                                    }
                                }

                                // This runs whenever the handler was detailed or custom, even if
                                // its inputs were invalid and only a warning was posted. It
                                // reports the fabrication ids of the non-null inputs, with Empty
                                // ids filtered out.
                                if (bTryShapeUpdate || bIsCustom || bIsDetailed)
                                {
                                    //We had changes !
                                    //OR input prepare was needed
                                    //OR input update was needed
                                    SteelModelDynamicUpdater.FabricationElementWillBeCreatedOrModified(doc, GeomObjectType.kConnection, lstInputInfos.Where(u => u != null).Select(u => SteelElementProperties.GetFabricationUniqueID(doc, u)).Where(t => Guid.Empty != t));
                                }
                            }

                            // The flush runs inside the gatekeeper scope even when the element is
                            // not a handler. Any element ids it returns get a graphical update
                            // request.
                            HashSet<ElementId> extWarnings;
                            extWarnings = RvtExtWarnings.FlushWarnings(doc);
                            if (extWarnings.Count > 0)
                                Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, extWarnings, new HashSet<ElementId>());
                        }
                    }
                }
            }

            return bResult;
        }

        #endregion // Changes

        /// <summary>
        /// Returns the code-check status that SteelModelUtilities gives for the connection id,
        /// without further processing.
        /// </summary>
        public int GetCodeCheckStatus(Document doc, ElementId connectionId)
        {
            return Utils.SteelModelUtilities.GetASCodeCheckStatus(doc, connectionId);
        }
    }
}
