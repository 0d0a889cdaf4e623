/*
 * Breaks steel connections into standalone elements, reacts to element deletion, resolves steel
 * element proxies and answers the worksharing hooks of the steel model callback. In
 * BreakConnection, shared parameter values of the connection's subelements are snapshotted first,
 * and the objects the joint created or drives are collected in a read-only pass. The joint is then
 * deleted in a fabrication transaction and the collected objects are added to Revit. Finally the
 * snapshot is written back onto the new elements. All of these steps share the per-document
 * SteelAttDocument, whose RevitLink maps Revit ids to external handles and unique ids. The
 * worksharing methods mostly delegate to SteelModelManager, SteelModelSyncState or
 * SteelModelDynamicUpdater.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Collections;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.SteelConnectionsDB.Utils;
using static Autodesk.SteelConnectionsDB.RvtExtWarnings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.SteelConnectionsDB
{
  internal partial class SteelModelCallback : ISteelModelCallback
  {
    /// <summary>
    /// Returns false only for a null document, an invalid id or an id with no element; every other
    /// path returns true, including when the document has no steel attachments and nothing is
    /// changed.
    /// </summary>
    public bool BreakConnection(Document doc, Autodesk.Revit.DB.ElementId connectionId)
    {
      using var gatekee = new LazyFailureGatekeeper(doc);
      if (doc is null || connectionId == Autodesk.Revit.DB.ElementId.InvalidElementId)
        return false;

      var connectionInst = doc.GetElement(connectionId);
      if (connectionInst is null)
        return false;

      var steelAtts = SteelModelManager.Instance.GetAttachments(doc);
      // Starts with the connection itself; PrepareDataForJointExplode appends the Revit ids of the
      // joint's driver points, and the whole list is deleted after the fabrication transaction
      // commits.
      var typesToDelete = new List<Autodesk.Revit.DB.ElementId>() { connectionId };

      if (steelAtts is not null)
      {
        var rel = steelAtts.RevitLink;
        var extModelId = steelAtts.ExtModelId;

        // shouldn't have any changes pending here!
        ChangesFromExt changes = SteelDwgServices.Instance.Changes;
        SCAssert.Assert(!changes.AnyChanges(extModelId),
          "We shouldn't have any changes here!! We didn't handle this situation!");

        Dictionary<string, Guid> additionalNewItems = new Dictionary<string, Guid>();
        // Must run before RemoveLink below, because it resolves the connection's external unique
        // id through the link to find its subelements.
        var registeredProperties = GetSharedParameters(doc, connectionId);
        IList<Autodesk.Revit.DB.Reference> memberInfos = null;

        // Runs in its own read-only transaction before the write transaction opens. It fills
        // additionalNewItems with handle-to-uid pairs and extends typesToDelete.
        PrepareDataForJointExplode(doc, rel, connectionId, additionalNewItems, typesToDelete);
        using (var transaction = new FabricationOnlyTransaction(doc, isReadOnly: false, bAskRevit2UpdateGraphics: true))
        {
          var item = FilerObject.GetFilerObjectByHandle(rel.GetExtHandle(connectionId));
          if (null != item)
          {
            var joint = item as PassiveConstructionObject;

            if (joint != null)
            {
              // Clearing this flag makes the deletion keep the joint's driven objects, which
              // become the standalone elements.
              joint.ShouldDeleteDrivenWhenDeleteJoint = false;
            }

            item.DelFromDb();

            // The handle is looked up again after DelFromDb; only a joint that survived the
            // deletion gets its flag restored.
            if (joint != null && FilerObject.GetFilerObjectByHandle(rel.GetExtHandle(connectionId)) != null)
            {
              // Restore the default only if the joint is still in the database after the deletion.
              joint.ShouldDeleteDrivenWhenDeleteJoint = true;
            }

            // Remove from map
            rel.RemoveLink(connectionInst.Id);

            // clear the Steel properties so it won't be shared
            if (SteelElementProperties.GetSteelElementProperties(connectionInst) != null)
            {
              SteelElementProperties.RemoveFromElement(connectionInst);
            }

            // get the ids of the created members
            memberInfos = SteelConnectionUtil.GetInputMemberInfos(connectionInst as StructuralConnectionHandler);
            if (memberInfos != null)
            {
              SteelModelDynamicUpdater.FabricationConnectionExploded(doc,
                memberInfos.Select(u => u != null ? SteelElementProperties.GetFabricationUniqueID(doc, u) : Guid.Empty).Where(t => Guid.Empty != t));
            }
          }

          // Validates the handles collected by PrepareDataForJointExplode; the transaction commits
          // only after this call.
          FabricationTransaction.ValidateNewObjects(doc, additionalNewItems.Keys);
          transaction.Commit();
        }

        // no matter what, we want the explosion to succeed!
        doc.Delete(typesToDelete);

        // There may have been a delete, and weld, and model changes, so add all of those to the set of
        // things that we need to send back to AS at checkin
        var updatedUids = new HashSet<Guid>();
        // Only the created or driven objects are marked as changes from AS here; the input members
        // are not added to this set.
        updatedUids.UnionWith(additionalNewItems.Values);

        SteelModelSyncState.Instance(doc).SetChangesFromAS(updatedUids);

        // No point in trying if we don't have anything to update
        var newItemsMapping = SteelModelManager.AddNewEnts2Rvt(doc, null, additionalNewItems.Count > 0 ? additionalNewItems : null, true);

        // drop members into the map, so we don't lose the info for steel association
        if (memberInfos != null)
        {
          // Input members are added to the mapping so that TransferSharedParameters also restores
          // values on their subelements; an existing entry with the same handle is overwritten,
          // and members without a handle are skipped.
          foreach (var info in memberInfos)
          {
            if (info != null)
            {
              string uId = rel.GetExtHandle(info.ElementId);
              if (!string.IsNullOrWhiteSpace(uId))
                newItemsMapping[uId] = info.ElementId;
            }
          }
        }

        TransferSharedParameters(doc, newItemsMapping, registeredProperties);

        // Ids returned by the flush get a graphical update; with no ids the request is skipped.
        var ids = doc.FlushWarnings();
        if (ids.Count > 0) Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().RequestGraphicalUpdateForSteelElements(doc, ids, new HashSet<Autodesk.Revit.DB.ElementId>());
      }

      return true;
    }

    /// <summary>
    /// Handles two joint kinds. For a UserAutoConstructionObject, its created objects go into
    /// additionalNewItems and the Revit ids of its UserDefinedPoint drivers go into idsToDel. For a
    /// UserDefinedConnectionInstance, its drivens with a non-empty handle go into
    /// additionalNewItems. Any other object adds nothing. A handle seen twice makes Dictionary.Add
    /// throw ArgumentException.
    /// </summary>
    private void PrepareDataForJointExplode(Document doc, RvtExtLink rel, Autodesk.Revit.DB.ElementId connectionId, Dictionary<string, Guid> additionalNewItems, List<Autodesk.Revit.DB.ElementId> idsToDel)
    {
      using (new FabricationReadOnlyTransaction(doc))
      {
        var item = FilerObject.GetFilerObjectByHandle(rel.GetExtHandle(connectionId));
        if (null != item)
        {
          var autoJoint = item as UserAutoConstructionObject;

          if (null != autoJoint)
          {
            foreach(FilerObject fo in autoJoint.CreatedObjects)
            {
              if (fo != null)
              {
                additionalNewItems.Add(fo.Handle, fo.GetUniqueId());
              }
            }

            foreach (var objid in autoJoint.Drivers)
            {
              // Only drivers that resolve to a UserDefinedPoint are considered; other drivers stay
              // in the model.
              UserDefinedPoint entity = SteelModelManager.Instance.GetASObject(doc, objid) as UserDefinedPoint;
              if (entity != null)
              {
                var uId = rel.GetRevitId(objid.Handle);
                // Points that have no Revit counterpart in the link are skipped.
                if (uId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                {
                  idsToDel.Add(uId);
                }
              }
            }
          }
          else
          {
            var userConnection = item as UserDefinedConnectionInstance;
            if (userConnection != null)
            {
              foreach (var objid in userConnection.Drivens)
              {
                var handle = objid.Handle;
                // Drivens with an empty handle are skipped; a non-empty handle that cannot be
                // opened only triggers the assertion and adds nothing.
                if (handle != string.Empty) // manual joints
                {
                  var feOb = SteelModelManager.Instance.GetASObject(doc, handle);
                  if (feOb != null)
                  {
                    additionalNewItems.Add(feOb.Handle, feOb.GetUniqueId());
                  }
                  else
                  {
                    SCAssert.Assert(false, "Failed to open driven object");
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// For each new element (external handle to Revit id), two passes apply the snapshot from
    /// GetSharedParameters. First, if the element's own external uid was a subelement of the
    /// removed connection, its values are set as Revit parameters. Second, values are set on the
    /// element's subelements whose uids appear in the snapshot.
    /// </summary>
    private void TransferSharedParameters(Document doc, Dictionary<string, Autodesk.Revit.DB.ElementId> newItemsMapping,
      Dictionary<Guid, Dictionary<Autodesk.Revit.DB.ElementId, ParameterValue>> mapSubElem2Params)
    {
      // Nothing to do without new elements or without saved values.
      if ((newItemsMapping.Count == 0) || (mapSubElem2Params.Count == 0))
        return;

      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts == null)
        return;

      foreach (var item in newItemsMapping)
      {
        // 1st Step: set values of the additional elements derived from the main one(removed)

        if (mapSubElem2Params.TryGetValue(steelatts.RevitLink.GetExtUniqueId(item.Key), out var paramsValues) &&
            paramsValues.Count > 0)
        {
          var fromElem = doc.GetElement(item.Value);
          if (fromElem != null)
          {
            foreach (var paramValue in paramsValues)
            {
              var paramDef = doc.GetElement(paramValue.Key) as SharedParameterElement;
              if (paramDef != null)
              {
                // The snapshot stores SharedParameterElement ids, so the matching parameter on the
                // new element is found by the definition's GUID.
                var p = fromElem.get_Parameter(paramDef.GuidValue);
                if (p != null)
                {
                  // A stored value whose type differs from the parameter's storage type is skipped
                  // by continue, moving to the next value. For example, a saved
                  // DoubleParameterValue for a parameter now stored as String is dropped. Storage
                  // types not listed here leave the parameter untouched.
                  switch (p.StorageType)
                  {
                    case StorageType.Double:
                      if (paramValue.Value is not DoubleParameterValue paramValDouble) continue;
                      p.Set(paramValDouble.Value);
                      break;
                    case StorageType.ElementId:
                      if (paramValue.Value is not ElementIdParameterValue paramValEid) continue;
                      p.Set(paramValEid.Value);
                      break;
                    case StorageType.Integer:
                      if (paramValue.Value is not IntegerParameterValue paramValInt) continue;
                      p.Set(paramValInt.Value);
                      break;
                    case StorageType.String:
                      if (paramValue.Value is not StringParameterValue paramValString) continue;
                      p.Set(paramValString.Value);
                      break;
                  }
                }
              }
            }
          }
        }

        // 2nd Step: set values of the subelements of the additional elements derived from the main one(removed)

        var steelUid = steelatts.RevitLink.GetExtUniqueId(item.Value);
        // Uses the new element's external uid to list its subelements; these are matched against
        // the snapshot keys.
        var dictSubIds = steelatts.SubelementsInfo.GetSubelementsIds(doc, steelUid);
        var listSubIds = dictSubIds.Keys.ToList();

        foreach (var info in listSubIds)
        {
          if (mapSubElem2Params.TryGetValue(info, out var paramList))
          {
            var handle = steelatts.RevitLink.GetExtHandle(info);
            var subelement = SteelModelUtilities.GetRvtSubelementFromASObjHandle(doc, handle);
            if (subelement != null)
            {
              foreach (var paramValue in paramList)
              {
                var param = subelement.GetParameterValue(paramValue.Key);
                // Values are set only for parameters that the subelement already carries.
                if (param != null)
                {
                  subelement.SetParameterValue(paramValue.Key, paramValue.Value);
                }
              }
            }
          }
        }

      }
    }

    /// <summary>
    /// Returns a map from each subelement uid of the connection to its shared parameter values,
    /// keyed by SharedParameterElement id. The map is empty when the document has no shared
    /// parameter definitions or no steel attachments. Only double, string, integer and ElementId
    /// values are kept, and subelements with no such value are left out.
    /// </summary>
    private Dictionary<Guid, Dictionary<Autodesk.Revit.DB.ElementId, ParameterValue>>
      GetSharedParameters(Document doc, Autodesk.Revit.DB.ElementId explConnId)
    {
      var dictAdditionalElemSharedParams = new Dictionary<Guid, Dictionary<Autodesk.Revit.DB.ElementId, ParameterValue>>();
      var paramDefinitionCollector = new FilteredElementCollector(doc)
        .OfClass(typeof(SharedParameterElement));
      // Used only as an existence test; Count() enumerates the whole collector.
      var paramerersCount = paramDefinitionCollector.Count();
      if (paramerersCount > 0)
      {
        var listSubsUids = new List<Guid>();
        SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
        if (steelatts != null)
        {
          var steelUid = steelatts.RevitLink.GetExtUniqueId(explConnId);
          var dictSubelements = steelatts.SubelementsInfo.GetSubelementsIds(doc, steelUid);
          listSubsUids = dictSubelements.Keys.ToList();
        }


        foreach (var sub in listSubsUids)
        {
          // 1st store values of shared parameters applied to additional elements from the main removed

          Dictionary<Autodesk.Revit.DB.ElementId, ParameterValue> paramValues = new Dictionary<Autodesk.Revit.DB.ElementId, ParameterValue>();
          // Subelements that no longer resolve contribute an empty set and are therefore omitted.
          var suAss = SteelModelUtilities.GetRvtSubelementFromASGuid(doc, sub);
          if (suAss != null)
          {
            var associatedParameters = suAss.GetAllParameters();
            foreach (var paramId in associatedParameters)
            {
              var paramDef = doc.GetElement(paramId) as SharedParameterElement;
              // store only the shared parameters values
              if (paramDef != null)
              {
                var paramVal = suAss.GetParameterValue(paramId);
                if (paramVal is DoubleParameterValue ||
                     paramVal is StringParameterValue ||
                     paramVal is IntegerParameterValue ||
                     paramVal is ElementIdParameterValue)
                  paramValues.Add(paramDef.Id, paramVal);
              }
            }
          }

          if (paramValues.Count > 0)
            dictAdditionalElemSharedParams[sub] = paramValues;
        }
      }

      return dictAdditionalElemSharedParams;
    }

    /// <summary>
    /// Acts only when steel attachments exist: the updater is told about the deleted uids, and a
    /// non-empty uid list is registered as one kDelete change with duplicates collapsed by
    /// ToHashSet.
    /// </summary>
    public void ElementsDeleted(Document doc, IList<Autodesk.Revit.DB.ElementId> arrIdsDeleted, IList<Guid> arrUidsDeleted)
    {
      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts != null)
      {
        SteelModelDynamicUpdater.ElementsDeleted(doc, arrUidsDeleted);

        if (arrUidsDeleted != null && arrUidsDeleted.Count > 0)
        {
          var c = new ChangeInfo_BasicChange(SteelElementChangeType.kDelete, arrUidsDeleted.ToHashSet());
          steelatts.RevitChanges.RegisterChange(c);
        }
      }
    }

    /// <summary>
    /// During a SCH upgrade the open-time checks are bypassed. Otherwise a linked document opened
    /// during a linked-project open yields null, and a host document being opened queues the uid
    /// for refresh and yields null. A uid with no external handle in the link yields null. When
    /// there are no attachments or no link, a proxy is returned without that check.
    /// </summary>
    public ISteelElement GetObject(Document doc, Guid uid)
    {
      var syncState = SteelModelSyncState.Instance(doc);
      if (!syncState.DuringSCHUpgrade)
      {
        var cacheRvtElems = false;
        if (SteelModelSyncState.DuringLinkProjectOpen && doc.IsLinked)
          return null;

        if (SteelModelSyncState.DuringOpen && !doc.IsLinked)
        {
          cacheRvtElems = true;
        }


        if (cacheRvtElems)
        {
          syncState.AddElementIdRequiringRefresh(uid);
          return null;
        }
      }
      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts != null)
      {
        RvtExtLink rel = steelatts.RevitLink;
        if (rel != null)
        {
          var elementNotFound = string.IsNullOrEmpty(rel.GetExtHandle(uid));
          if (elementNotFound)
            return null;
        }
      }
      return new SteelElementProxy(doc, uid);
    }

    /// <summary>
    /// Returns true on every path. When attachments, model info and the link all exist, it captures
    /// an increment of all AS elements. It stores the increment as a binary buffer, or resets local
    /// incremental changes when there is no blob, and then drops the pending model changes.
    /// </summary>
    public bool ProjectBecomesCentral(Document doc)
    {
      bool CanBecomeCentral = true;
      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts != null)
      {
        SteelModelInfo siteelinfo = SteelModelInfo.Instance(doc);
        if (siteelinfo != null)
        {
          RvtExtLink rel = steelatts.RevitLink;
          if (rel != null)
          {
            var ids = ElementSelection.GetAllASElements(doc);
            var idsGuid = ids.Select(id => rel.GetExtUniqueId(id.Handle));

            var incrChanges = new SteelModelChangesIncrement(idsGuid);
            incrChanges.ResolveChanges(doc);

            var blob = incrChanges.GetBinaryData();
            if (blob != null)
            {
              // The using declaration keeps the marshalled buffer alive until the end of this
              // block, after SetExtModelLocalChangesIncrement has consumed it.
              using var buffer = new MarshalBufferManager(blob);
              siteelinfo.SetExtModelLocalChangesIncrement(incrChanges.Id, buffer.Buffer, buffer.BufferSize);
            }
            else
              siteelinfo.ResetLocalIncrementalChanges();

            // we need to clear this, so we won't have the locally changed changes
            steelatts.ModelChanges = null;
          }
        }
      }
      return CanBecomeCentral;
    }

    /// <summary>
    /// Thin delegation, like the three hooks below it; the manager's result is returned unchanged.
    /// </summary>
    public bool ReloadLatest(Document doc, string strCentralExtModelId, int nAlreadySyncdChanges)
    {
      return SteelModelManager.Instance.ReloadLatest(doc, strCentralExtModelId, nAlreadySyncdChanges);
    }

    public bool PrepareForCheckin(Document doc)
    {
      return SteelModelManager.Instance.PrepareForCheckin(doc);
    }


    public bool SaveModelData(Document doc)
    {
      return SteelModelManager.Instance.SaveAttachedModel(doc);
    }

    public void CheckinEnded(Document doc)
    {
      SteelModelManager.Instance.CheckinEnded(doc);
    }

    public void DelayedPropagationStarted(Document doc)
    {
      // We don't need to have a reaction for this since we are going to immediately 
      // load the subelements again and only then will we be checking out elements
    }

    /// <summary>
    /// Paired with DelayedPropagationStarted: the refresh happens only once propagation ends.
    /// </summary>
    public void DelayedPropagationEnded(Document doc)
    {
      RefreshElements(doc);
    }

    /// <summary>
    /// Hands out the collected set and then clears the updater state, so a later call returns only
    /// what accumulates after this one.
    /// </summary>
    public void GetElementsToCheckout(Document doc, out ISet<Autodesk.Revit.DB.ElementId> ids)
    {
      ids = SteelModelDynamicUpdater.GetElements2Checkout(doc);
      SteelModelDynamicUpdater.Clear(doc);
    }

    public bool AreChangesRegistered(Document doc)
    {
      // Stays false when the document has no steel attachments.
      bool bAreChanges = false;
      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts != null)
      {
        ChangesFromRvt rvtchanges = steelatts.RevitChanges;
        bAreChanges = rvtchanges.Any();
      }
      return bAreChanges;
    }

    /// <summary>
    /// Closes any attached model and reloads it from the local database file when the model info
    /// has a non-blank external model id. Otherwise it only resets the sync state. NewlyCreated is
    /// true only when no model was attached before the call. Subelement caches are then cleared
    /// with an empty list.
    /// </summary>
    public void UpdateExternalModel(Document doc)
    {
      bool newlyCreatedModel = true;

      // Close existing model, if any
      SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
      if (steelatts != null)
      {
        newlyCreatedModel = false;
        SteelModelManager.Instance.CloseAttachedModel(doc);
      }

      // Load model through SteelModelManager

      SteelModelInfo asinfo = SteelModelInfo.Instance(doc);
      if (string.IsNullOrWhiteSpace(asinfo.ExtModelId))
      {
        // reset all data
        SteelModelSyncState ss = SteelModelSyncState.Instance(doc);
        if (ss != null)
          ss.ResetState();
      }
      else
      {
        SteelModelManager.Instance.LoadAttachedModel(doc, SteelModelFlavour.kLocalDbFile, 0);
        steelatts = SteelModelManager.Instance.GetAttachments(doc);
        if (steelatts != null)
        {
          steelatts.NewlyCreated = newlyCreatedModel;
          steelatts.SubelementsInfo.ResetAll();
        }
      }


      // reset cached elements
      var list = new List<Guid>();
      Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().ClearSubElementsCacheForExternalEntities(doc, list);
    }

    /// <summary>
    /// Resolves the member uids to AS objects, skipping unresolved ones. If any remain, it creates
    /// a weld point at the pick point, converted to millimetres, with the world X and Y axes. The
    /// point is written to the database, connected to the members, and its uid is attached to the
    /// Revit element.
    /// </summary>
    private void CreateWeld(Document doc, Autodesk.Revit.DB.Element element, IList<Guid> membersToConnect, XYZ pickPoint)
    {
      if (membersToConnect.Count == 0)
      {
        return;
      }
      var entitiesOfProfiles = new List<FilerObject>();
      foreach (var guid in membersToConnect)
      {
        FilerObject member = SteelModelManager.Instance.GetASObject(doc, guid);
        if (member != null)
        {
          entitiesOfProfiles.Add(member);
        }
      }

      if (entitiesOfProfiles.Any())
      {
        // API data needed to create the welds
        var pickPointPosition = GeometryConversion.ScaleToMM(GeometryConversion.ToPoint(pickPoint));

        // Create the weld point
        WeldPoint weldPoint = new WeldPoint(position: pickPointPosition, weld_x_axis: Vector3d.kXAxis, weld_y_axis: Vector3d.kYAxis);
        weldPoint.WriteToDb();
        weldPoint.Connect(objects: entitiesOfProfiles.ToArray());

        SteelElementProperties.AddToElement(element, weldPoint.GetUniqueId(), true);
      }

    }
    /// <summary>
    /// Add geometry for beam modifiers (only beam shortening so far)
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="id"></param>
    /// <param name="planes"></param>
    public void GetBeamModifiersGeometry(Document doc, Autodesk.Revit.DB.ElementId id, out IList<Autodesk.Revit.DB.Plane> planes)
    {
      // The output list is created first, so every early return leaves an empty, non-null list.
      planes = new List<Autodesk.Revit.DB.Plane>();
      if (doc == null)
        return;

      var element = doc.GetElement(id);
      if (element == null)
        return;

      Guid entity2ModGuid = SteelElementProperties.GetFabricationUniqueID(doc, new Autodesk.Revit.DB.Reference(element));
      if (Guid.Empty == entity2ModGuid)
        return;

      using (new FabricationReadOnlyTransaction(doc))
      {
        FilerObject member = SteelModelManager.Instance.GetASObject(doc, entity2ModGuid);

        if (member == null || !member.IsKindOf(FilerObject.eObjectType.kBeamObject))
          return;

        var beamAS = member as Beam;
        var features = beamAS.GetFeatures(false);
        foreach (var feature in features)
        {
          FeatureObject fo = DatabaseManager.Open(feature) as FeatureObject;
          if (fo == null) continue;
          if (!fo.IsKindOf(FilerObject.eObjectType.kBeamShorteningFeatureObject))
            continue;

          // only beam shortening creates a cut, need to create the Revit cut geometry
          // For T- copes, by default a wall cut is added, we don't need this in Revit
          var beamShortening = fo as BeamShortening;
          // Each beam-shortening feature gives one plane: its normal is the Z axis of the
          // feature's coordinate system, and its origin is that system's origin converted from
          // millimetres to feet. Origins outside Revit's length limits are skipped.
          var cs = beamShortening.GetEcs();
          cs.GetCoordSystem(out Point3d o, out Vector3d x, out Vector3d y, out Vector3d z);
          XYZ planeOrigin = GeometryConversion.ScaleToFeet(GeometryConversion.ToXYZ(o));
          if (XYZ.IsWithinLengthLimits(planeOrigin))
          {
            var plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(GeometryConversion.ToXYZ(z), planeOrigin);
            planes.Add(plane);
          }
        }
      }
    }

    /// <summary>
    /// Only the first entity is used. When it resolves to a beam and attachments exist, a
    /// shortening feature is added at the end nearest the pick point, as chosen by
    /// CalculateBeamEnd. Null is returned when the list is empty, attachments are missing or the
    /// first entity is not a beam.
    /// </summary>
    private FilerObject CreateShortening(Document doc, Autodesk.Revit.DB.Element element, IList<Guid> entities, XYZ pickPoint)
    {
      FilerObject shortening = null;
      if (entities.Count > 0)
      {
        SteelAttDocument steelatts = SteelModelManager.Instance.GetAttachments(doc);
        if (steelatts != null)
        {
          FilerObject member = SteelModelManager.Instance.GetASObject(doc, entities[0]);
          if (member != null && member.IsKindOf(FilerObject.eObjectType.kBeamObject))
          {
            Beam beam = member as Beam;
            Beam.eEnd side = CalculateBeamEnd(beam, pickPoint);
            double shorteningLength = 50;

            BeamShortening shortening2 = new BeamShortening(side, shorteningLength);

            beam.AddFeature(shortening2);
            shortening = shortening2;
          }
        }
      }
      return shortening;
    }

  }
}
