/*
 * Carries out steel-model work that the host asks for: editing connection parameters, temporarily
 * unlinking beams and their dependants from fabrication objects, splitting a beam, and handling
 * undo, redo, copy and paste. Revit elements and fabrication objects are matched through the
 * document's attachment object, whose link maps element ids to unique Guids. Reads happen inside
 * read-only fabrication transactions, and changes happen inside fabrication-only or committed host
 * transactions. DisconnectFabricationModelElements records every element it unlinks in a
 * dictionary. That dictionary is then used either by SplitElement to rebuild the links or by
 * RollbackFailedFabricationElementDisconnect to restore them. Copy and paste calls go to
 * CopyPasteManagerEx, keyed by the cut Guid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.Revit.DB.Structure;

using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADLink.Transactions;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;

using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnectionsDB.FamilyProfile;

using ADWindow = System.Windows.Window;

using Autodesk.AdvanceSteel.Profiles;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.SteelConnectionsDB
{
  internal partial class SteelModelCallback : ISteelModelCallback
  {
    /// <summary>
    /// Applies a connection-parameter update string to a fabrication connection and marks the
    /// matching Revit element for regeneration. If no documents have attachments, nothing happens.
    /// </summary>
    public void ExecuteConnectionUpdate(Document doc, string strUid, string strUpdateData)
    {
      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
      if(att != null)
      {
        ElementId rvtId = ElementId.InvalidElementId;
        // The Guid of the connection being edited, if any, decides how both ids are found: either
        // from strUid or from the edited object.
        Guid asguid = att.ConnectionBeingEditedNow;
        if(Guid.Empty == att.ConnectionBeingEditedNow) //called from outside, from joint dialog
        {
          // With no edit in progress, strUid must parse to a valid element id that exists in the
          // document before its Guid is looked up.
          if(ElementId.TryParse(strUid, out rvtId) && ElementId.InvalidElementId != rvtId)
          {
            Element rvtEl = doc.GetElement(rvtId);
            if(null != rvtEl)
            {
              asguid = att.RevitLink.GetExtUniqueId(rvtId);
            }
          }
        }
        else
        {
          // During an edit, the edited Guid may belong to a subelement, so its main element is
          // resolved first and the Revit id is taken from that.
          Guid smguid = att.SubelementsInfo.GetMainElement(asguid);
          rvtId = att.RevitLink.GetRevitId(smguid);
        }
        // Work continues only when both halves of the pair were resolved; an unresolved Guid or id
        // drops the request without effect.
        if(rvtId != ElementId.InvalidElementId && asguid != Guid.Empty)
        {
          MemoryFiler updateParams = null;
          // The current parameters of the connection are copied into a memory filer under a
          // read-only transaction; objects that are not user auto-construction objects leave
          // updateParams null.
          using(new FabricationReadOnlyTransaction(doc))
          {
            FilerObject fo = SteelModelManager.Instance.GetASObject(doc, asguid);
            if(null != fo)
            {
              UserAutoConstructionObject uaco = (fo as UserAutoConstructionObject);
              if(null != uaco)
              {
                updateParams = new MemoryFiler();
                using(IFiler ifColpl = uaco.Save())
                {
                  updateParams.UpdateFrom(ifColpl);
                }
              }
            }
          }

          // SetChanges merges the incoming data into the copied parameters; if it returns false,
          // no notification or transaction happens.
          if(updateParams != null && updateParams.SetChanges(strUpdateData))
          {
            Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().ConnectionUpdateRequested(doc, rvtId.ToString(),
                updateParams.GetChanges());
            ChangeInfo_BasicChange ci = new ChangeInfo_JointDialogChange(asguid, ref updateParams);
            // The string read here names the transaction group started by StartAndCommit.
            string strGroup = AstCrtlDb.Instance.readUPS_PRP(120631);
            SteelModelUtilities.StartAndCommit(doc, strGroup, () =>
            {
              Element pRvt = doc.GetElement(rvtId);
              if(null != pRvt)
              {
                SteelElementProperties steelProp = SteelElementProperties.GetSteelElementProperties(pRvt);
                if(null != steelProp)
                {
                  // Both parameter and geometry changes are flagged so that the regeneration
                  // treats the connection as fully changed.
                  steelProp.SetChanged(SteelElementRegenChangeType.ParamChanged);
                  steelProp.SetChanged(SteelElementRegenChangeType.GeomChanged);
                }
                ChangesFromRvt.RegisterOrApplyJointDlgChange(doc, ci);
              }
              else
              {
                SCAssert.Assert(false, "We should have a valid connection here");
              }
              // Returning true lets the transaction commit even when the assert branch ran.
              return true;
            }, null);
          }
        }
      }
    }

    /// <summary>
    /// Passes false as the second argument to the shared utility; the result is returned unchanged.
    /// </summary>
    public bool IsAnyTaskInProgress(Document document)
    {
      return SteelModelUtilities.IsAnyTaskInProgress(document, false);
    }

    /// <summary>
    /// The copy and paste callbacks below forward to CopyPasteManagerEx; cutId ties the source-side
    /// copy to the later target-side calls.
    /// </summary>
    public void OnCopyElements(Document sourceDoc, ISet<ElementId> arrIdsCopied, Guid cutId)
    {
      CopyPasteManagerEx.Instance.OnCopyElements(sourceDoc, arrIdsCopied, cutId);
    }

    public void InitializeTargetDoc(Document targetDoc, Guid cutId)
    {
      CopyPasteManagerEx.Instance.BeforePasteElements(targetDoc, cutId);
    }

    public void OnPasteElements(Document targetDoc, Guid cutId, IDictionary<ElementId, ElementId> idsMap)
    {
      CopyPasteManagerEx.Instance.OnPasteElements(targetDoc, cutId, idsMap);
    }

    /// <summary>
    /// Returns the flag's previous value when a sync state exists. For example, with the flag
    /// false, passing true sets it and returns false, and passing false returns false. With no
    /// state, the argument comes back unchanged and nothing is set.
    /// </summary>
    public bool SetForceSyncExecution(Document doc, bool bNewVal)
    {
      SteelModelSyncState state = SteelModelSyncState.GetState(doc);
      if(state != null)
      {
        if(bNewVal != state.ForceSyncExecution)
        {
          state.ForceSyncExecution = bNewVal;
          return !bNewVal;
        }
      }
      return bNewVal;
    }

    /// <summary>
    /// Reading the Instance property is the whole body; any start-up work belongs to that
    /// property's getter.
    /// </summary>
    public void LoadSteelEngine()
    {
      SteelDwgServices app = SteelDwgServices.Instance;
    }

    /// <summary>
    /// Unlinks a beam from its fabrication object, along with every element the beam drives and
    /// every detailed connection handler attached to it. Each unlinked element id and its Guid go
    /// into disconnectedElements. Returns true only if every removal succeeded; otherwise the
    /// recorded links are restored before returning.
    /// </summary>
    public bool DisconnectFabricationModelElements(Document doc, ElementId elemId,
        out IDictionary<ElementId, Guid> disconnectedElements)
    {
      disconnectedElements = new Dictionary<ElementId, Guid>();
      bool bSucceeded = false;

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
      if(att != null)
      {
        RvtExtLink rvtExtLink = att.RevitLink;

        if(rvtExtLink != null)
        {
          string asExtHandle = rvtExtLink.GetExtHandle( elemId );
          // Elements with no external handle are not linked, so the method falls through with
          // false and an empty dictionary.
          if( !string.IsNullOrWhiteSpace(asExtHandle) )
          {
            // Called before the fabrication transaction opens.
            SteelModelManager.Instance.ExecuteAllTasks(doc, true);

            using(new FabricationOnlyTransaction(doc, false, true, true))
            {
              try
              {
                Element elem = doc.GetElement( elemId );
                if( elem != null )
                {
                  SteelElementProperties steelProp =
                      SteelElementProperties.GetSteelElementProperties( elem );
                  if( steelProp != null && steelProp.UniqueID != Guid.Empty )
                  {
                    FilerObject fo = SteelModelManager.Instance.GetASObject(doc, steelProp.UniqueID);
                    // Only beam objects are unlinked; any other kind of object leaves bSucceeded
                    // false.
                    if(fo != null && fo.IsKindOf(FilerObject.eObjectType.kBeamObj))
                    {
                      // Each pair is recorded before its removal is attempted, so rollback can
                      // also restore an element whose removal failed partway.
                      disconnectedElements.Add(elemId, steelProp.UniqueID);
                      bSucceeded = SteelElementProperties.RemoveFromElement(elem);
                      if(bSucceeded)
                      {
                        // Driven elements come from the fabrication beam's dependencies and are
                        // mapped back to Revit ids through the link; Guids with no element in the
                        // document are skipped.
                        IEnumerable<Guid> guidsDriven = DependenciesUtils.GetAllDriven(fo as Beam);
                        foreach(Guid guidDriven in guidsDriven)
                        {
                          ElementId idDriven = rvtExtLink.GetRevitId(guidDriven);
                          Element elemDriven = doc.GetElement(idDriven);
                          if(elemDriven != null)
                          {
                            disconnectedElements.Add(idDriven, guidDriven);
                            bSucceeded = SteelElementProperties.RemoveFromElement(elemDriven);
                            // Stops at the first failed removal; bSucceeded stays false, which
                            // also skips the warnings loop below and triggers rollback.
                            if(bSucceeded == false)
                              break;
                            if (elemDriven is StructuralConnectionHandler)
                            {
                              StructuralConnectionHandler shandler = elemDriven as StructuralConnectionHandler;
                              // Marking driven handlers as intentionally disconnected also keeps
                              // the warnings loop from adding their ids a second time, which would
                              // make Dictionary.Add throw.
                              shandler.IsDisconnectedIntentionally = true;
                            }
                          }
                        }
                        // Detailed connection handlers that carry warnings and are attached to the
                        // removed element are also unlinked, unless they are already marked as
                        // intentionally disconnected. As above, a failed removal stops the loop.
                        ICollection<ElementId> idsWithErrors = SteelElementProperties.GetElemsWithWarnings(doc);
                        if (bSucceeded)
                        foreach (ElementId id in idsWithErrors)
                        {
                          Element elem1 = doc.GetElement(id);
                          if (elem1 is StructuralConnectionHandler)
                          {
                            StructuralConnectionHandler sh = elem1 as StructuralConnectionHandler;
                            if (sh.IsDetailed() == false || sh.IsDisconnectedIntentionally == true)
                              continue;
                            SteelElementProperties prop = SteelElementProperties.GetSteelElementProperties(sh as Element);
                            if (prop == null)
                              continue;
                            IList<ElementId> parentIdsSh = sh.GetConnectedElementIds();
                            // Only handlers whose connected elements include the beam being
                            // unlinked are affected; handlers on other members are left alone.
                            bool bConnectedToRemovedElement = parentIdsSh.Contains(elemId);
                            if (bConnectedToRemovedElement)
                            {
                              ElementId key = (sh as Element).Id;
                              disconnectedElements.Add(key, prop.UniqueID);
                              IList<Reference> inputObjects = SteelConnectionUtil.GetInputMemberInfos(sh);
                              bSucceeded = SteelElementProperties.RemoveFromElement(sh as Element);
                              if (bSucceeded == false)
                                break;
                              sh.IsDisconnectedIntentionally = true;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
              catch(Exception ex)
              {
                // Any exception, including a duplicate key from Add, counts as failure, and the
                // rollback below then runs on whatever was recorded.
                SCAssert.Assert(false, ex);
                bSucceeded = false;
              }
            }
          }
        }
      }

      if(bSucceeded == false)
      {
        // Also runs on the early-exit paths, where the dictionary is empty and the rollback loop
        // does nothing.
        RollbackFailedFabricationElementDisconnect(doc, elemId, disconnectedElements);
      }

      return bSucceeded;
    }

    /// <summary>
    /// Re-attaches each recorded Guid to its element and clears the intentional-disconnect flag on
    /// handlers. A pair is skipped when the element no longer exists, already has a Guid, or its
    /// fabrication object is gone; the last two cases raise asserts.
    /// </summary>
    public void RollbackFailedFabricationElementDisconnect(Document doc, ElementId elemId,
        IDictionary<ElementId, Guid> disconnectedElements)
    {
      // A null dictionary means nothing was recorded, so nothing is restored.
      if(disconnectedElements != null)
      {
        SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
        if(att != null)
        {
          RvtExtLink rvtExtLink = att.RevitLink;

          if(rvtExtLink != null)
          {
            using(new FabricationReadOnlyTransaction(doc))
            {
              try
              {
                foreach(KeyValuePair<ElementId, Guid> pair in disconnectedElements)
                {
                  Element elem = doc.GetElement(pair.Key);
                  if(elem != null )
                  {
                    SteelElementProperties steelProp =
                        SteelElementProperties.GetSteelElementProperties(elem);
                    if(steelProp != null && steelProp.UniqueID != Guid.Empty)
                    {
                      SCAssert.Assert(false,
                          "Rolling back elemement disconnect called for element that has cell");
                    }
                    else
                    {
                      FilerObject fo = SteelModelManager.Instance.GetASObject(doc, pair.Value);
                      if(fo != null)
                      {
                        SteelElementProperties.AddToElement( elem, pair.Value, true);
                        if (elem is StructuralConnectionHandler)
                        {
                          StructuralConnectionHandler shandler = elem as StructuralConnectionHandler;
                          shandler.IsDisconnectedIntentionally = false;
                        }
                      }
                      else
                      {
                        SCAssert.Assert(false,
                            "Steel elemement disconnect called for element that was not a beam");
                      }
                    }
                  }
                }
                // A normal finish leaves here; an exception partway leaves earlier pairs restored
                // and later ones untouched.
                return;
              }
              catch(Exception ex)
              {
                SCAssert.Assert(false, ex);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Replaces a beam that was unlinked beforehand with two new fabrication beams built from the
    /// old and new Revit instances. The old beam's features and connections move to the new beams,
    /// and the other unlinked elements are re-attached. Returns true only when the whole sequence
    /// ran.
    /// </summary>
    public bool SplitElement(Document doc, ElementId oldElemId, ElementId newElemId,
        IDictionary<ElementId, Guid> disconnectedElements)
    {
      bool bSucceeded = false;
      if(disconnectedElements == null)
      {
        return bSucceeded;
      }

      Guid oldBeamguid = Guid.Empty;
      // The old element must have been recorded by the disconnect step; otherwise there is no Guid
      // and the method returns false.
      disconnectedElements.TryGetValue(oldElemId, out oldBeamguid);
      if(oldBeamguid == Guid.Empty)
      {
        return bSucceeded;
      }

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
      if(att != null)
      {
        RvtExtLink rvtExtLink = att.RevitLink;

        if(rvtExtLink != null)
        {
          Autodesk.AdvanceSteel.CADLink.Database.ObjectId newBeamid = null;
          Autodesk.AdvanceSteel.CADLink.Database.ObjectId oldBeamid = null;

          Element elemNew = doc.GetElement(newElemId);
          Element elemOld = doc.GetElement(oldElemId);
          FamilyInstance inst1 = elemNew as FamilyInstance;
          FamilyInstance inst2 = elemOld as FamilyInstance;

          // Both elements must be family instances, because their beam data drives creation of the
          // new fabrication beams.
          if(null != inst1 && null != inst2)
          {
            using(FabricationOnlyTransaction ftrans =
                  new FabricationOnlyTransaction(doc, false, true, true))
            {
              try
              {
                FilerObject oldFiler =  SteelModelManager.Instance.GetASObject(doc, oldBeamguid);
                if(oldFiler != null && oldFiler.IsKindOf(FilerObject.eObjectType.kBeamObj))
                {
                  Beam oldBeam = (oldFiler as Beam);
                  BeamData data1 = inst1.GetObjectData(doc) as BeamData;
                  BeamData data2 = inst2.GetObjectData(doc) as BeamData;

                  if(data1 != null && data2 != null)
                  {
                    // data1 (from the new element) and data2 (from the old element) each produce a
                    // fresh beam; neither reuses the old fabrication object.
                    newBeamid = ASCreator.Create(doc, data1);
                    oldBeamid = ASCreator.Create(doc, data2);

                    if(!newBeamid.IsNull() && !oldBeamid.IsNull())
                    {
                      Beam newBeam =
                          DatabaseManager.Open(newBeamid) as Beam;
                      Beam oldBeam1 =
                          DatabaseManager.Open(oldBeamid) as Beam;

                      if(null != newBeam && null != oldBeam1)
                      {
                        // Features are copied from the original beam onto both replacements, and
                        // the count of copied features goes to the journal.
                        ApplicationUtilities.WriteJournalComment(newBeam.CopyFeaturesFrom(oldBeam, false) +
                                                                  " features were copied on the new beam", false);
                        ApplicationUtilities.WriteJournalComment(oldBeam1.CopyFeaturesFrom(oldBeam, false) +
                                                                  " features were copied on the substituted beam", false);

                        {
                          List<Beam> succBeams = new List<Beam>() { oldBeam1, newBeam };
                          // Connections move to both successors before the original is deleted, so
                          // the connections still have a beam to point to.
                          oldBeam.TransferConnections(succBeams);
                          oldBeam.DelFromDb();
                        }

                        // The Revit instances are linked to the new beams' Guids, replacing their
                        // former link.
                        SteelElementProperties.AddToElement(inst1, newBeam.GetUniqueId(), true);
                        SteelElementProperties.AddToElement(inst2, oldBeam1.GetUniqueId(), true);

                        // Every recorded pair is re-attached if its fabrication object still
                        // exists. Passive construction objects and bolt or weld patterns are then
                        // refreshed against the new beams.
                        foreach(var d in disconnectedElements)
                        {
                          Element elem = doc.GetElement(d.Key);
                          FilerObject beamFiler = SteelModelManager.Instance.GetASObject(doc, d.Value);
                          if(beamFiler != null)
                          {
                            SteelElementProperties.AddToElement(elem, d.Value, true);
                            if(beamFiler is PassiveConstructionObject)
                            {
                              PassiveConstructionObject passiveCO = beamFiler as PassiveConstructionObject;
                              passiveCO.Update();
                            }
                            else if(beamFiler is BoltPattern || beamFiler is WeldPattern)
                            {
                              AtomicElement acoEl = beamFiler as AtomicElement;
                              acoEl.UpdateYourselfAsConnectionMeans();
                            }
                          }
                        }

                        bSucceeded = true;
                        // successfully executed - clear elements from collection
                        disconnectedElements.Clear();
                      }
                    }
                  }
                  // The commit runs whenever the original beam was found, even if creating or
                  // opening the new beams failed; in that case the result is still false.
                  ftrans.Commit();
                }
              }
              catch(Exception ex)
              {
                SCAssert.Assert(false, ex);
              }
            }
          }
        }
      }

      return bSucceeded;
    }

    public void OnReplaceDummyParents(Document targetDoc, ElementId elemId, bool accepted,
        IDictionary<Guid, Guid> idsMap)
    {
      CopyPasteManagerEx.Instance.OnReplaceDummyParents(targetDoc, elemId, accepted, idsMap);
    }

    public void AfterReplaceDummyParents(Document targetDoc)
    {
      CopyPasteManagerEx.Instance.AfterReplaceDummyParents(targetDoc);
    }

    public void OnCutWillBeDestroyed(Guid cutId)
    {
      CopyPasteManagerEx.Instance.OnCutWillBeDestroyed(cutId);
    }

    /// <summary>
    /// Only beam and plate types get a default material from the attachment's provider; every other
    /// type, or a document without attachments, yields InvalidElementId.
    /// </summary>
    public ElementId GetDefaultMaterialId(Document doc, GeomObjectType type)
    {
      ElementId retId = ElementId.InvalidElementId;

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
      if(att != null)
      {
        if(type.Equals(GeomObjectType.BeamType) || type.Equals(GeomObjectType.PlateType))
        {
          retId = att.DefProvider.GetDefaultMaterialId(type);
        }
      }

      return retId;
    }

    /// <summary>
    /// Replays the undo step identified by uid on the fabrication side; without attachments nothing
    /// happens.
    /// </summary>
    public void OnUndo(Document document, Guid uid)
    {
      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
      if(att != null)
      {
        att.GetUndoInfo().PerformUndoRedoStepOnDwg(document, uid, false);
      }
    }

    /// <summary>
    /// Unlike OnUndo, redo falls back to the document's unlinked attachments when no linked ones
    /// exist.
    /// </summary>
    public void OnRedo(Document document, Guid uid)
    {
      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
      if(att == null)
      {
        att = SteelModelManager.Instance.GetUnlinkedAttachments(document);
      }
      if(att != null)
      {
        att.GetUndoInfo().PerformUndoRedoStepOnDwg(document, uid, true);
      }
    }

    /// <summary>
    /// Returns true only when the undo info supplied a non-empty Guid for warnings, in which case
    /// the host's steel manager is asked to create an undo item under that Guid.
    /// </summary>
    public bool CreateUndoItemForSteelElementsChanges(Document document, bool bCommitting, TransactionStatus status)
    {
      bool bCreatedUndoItem = false;

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
      if(att != null)
      {
        Guid undoItemGuid = att.GetUndoInfo().GetUndoItemIdForWarnings(bCommitting);
        if(undoItemGuid != Guid.Empty)
        {
          Autodesk.Revit.DB.Steel.SteelModelManager.GetInstance().CreateSteelElementsUndoItem(document, undoItemGuid);
          bCreatedUndoItem = true;
        }

        // Need to execute this after the warning if any has been posted since this generates the undo item on
        // convert time - but before the warning is actually posted some elements are deleted and need to be
        // disposed of
        att.GetUndoInfo().ProcessSteelElementsAsyncChangesOnEndOfTransaction(bCommitting, status);

        // After end-of-transaction processing, no pending fabrication changes are expected for
        // this model.
        SCAssert.Assert(!SteelDwgServices.Instance.Changes.AnyChanges(att.ExtModelId),
            "We should not have changes here !");
      }

      return bCreatedUndoItem;
    }

    /// <summary>
    /// Reports the parent element and subelement key for a fabrication Guid. A null document, an
    /// empty Guid or missing attachments leave the defaults InvalidElementId and -1.
    /// </summary>
    public void GetSubelementInfo(Document document, Guid uid, out ElementId parendId, out int subelementKey)
    {
      parendId = ElementId.InvalidElementId;
      subelementKey = -1;

      if(document == null)
      {
        return;
      }
      if(uid == Guid.Empty)
      {
        return;
      }

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
      if(att != null)
      {
        using(FabricationReadOnlyTransaction ftrans = new FabricationReadOnlyTransaction(document))
        {
          parendId = SteelModelUtilities.GetParentForSubelement(document, uid);
          subelementKey = att.SubelementsInfo.GetRvtSubelementId(uid);
        }
      }
    }

    public void ClearUndoItemInfo(Document document, Guid undoItemId)
    {
      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(document);
      if(att != null)
      {
        att.GetUndoInfo().ClearUndoItemInfo(undoItemId);
      }
    }

    /// <summary>
    /// Called with true, the same call DisconnectFabricationModelElements makes before it changes
    /// anything.
    /// </summary>
    public void StartPasteEditMode(Document doc)
    {
      SteelModelManager.Instance.ExecuteAllTasks(doc, true);
    }

    /// <summary>
    /// The dragging flag lives on the per-document sync state; EndDragging clears it.
    /// </summary>
    public void StartDragging(Document Doc)
    {
      SteelModelSyncState state = SteelModelSyncState.Instance(Doc);
      state.DuringDragging = true;
    }

    public void EndDragging(Document Doc)
    {
      SteelModelSyncState state = SteelModelSyncState.Instance(Doc);
      state.DuringDragging = false;
    }

    public void RequestSteelModelUpdateOnUpgrader(Document doc, Guid upgraderGuid)
    {
      if(null == doc)
      {
        return;
      }

      // Upgraders are recorded only while a document or linked project is opening, and not during
      // a connection-handler upgrade.
      if(SteelModelSyncState.DuringOpen || SteelModelSyncState.DuringLinkProjectOpen)
      {
        SteelModelSyncState state = SteelModelSyncState.Instance(doc);
        if(null != state)
        {
          if(false == state.DuringSCHUpgrade)
          {
            state.AddDwgUpgrader(doc, upgraderGuid);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the detailed parameter filer stored on a connection handler's type. Returns null
    /// for null input, missing attachments, a non-detailed type or an empty buffer.
    /// </summary>
    public static IFiler GetIFilerFromSCHType(Document doc,
        StructuralConnectionHandler connRvt)
    {
      IFiler retFiler = null;
      if(null == doc || null == connRvt)
      {
        return retFiler;
      }

      SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
      if(att == null)
      {
        return retFiler;
      }

      StructuralConnectionHandlerType schType = doc.GetElement(connRvt.GetTypeId()) as
        StructuralConnectionHandlerType;
      if(null != schType)
      {
        if(schType.IsDetailed())
        {
          System.IntPtr pointer = System.IntPtr.Zero;
          int iDetParBufSize = schType.GetDetailedParametersBufferSize();
          if(iDetParBufSize == 0)
          {
            return retFiler;
          }
          // The byte buffer is sized from the reported length and filled by the type, and its
          // lifetime is bounded by the using block.
          using(MarshalBufferManager dummyDestructor =
              new MarshalBufferManager(iDetParBufSize))
          {
            schType.GetDetailedParameters(dummyDestructor.Buffer, iDetParBufSize);
            Int32 iCurrPos = 0;
            // Deserialization starts at offset zero, with iCurrPos passed by reference.
            retFiler = SteelModelUtilities.DeserializeFiler(
                dummyDestructor.GetBytes(), ref iCurrPos);
          }
        }
      }
      return retFiler;
    }

    private Autodesk.AutoCAD.DatabaseServices.ObjectId GetAcadReprId(
        Autodesk.AutoCAD.DatabaseServices.Database db, FilerObject fo)
    {
      Autodesk.AdvanceSteel.CADLink.Database.ObjectId aoid = DatabaseManager.GetReprId(fo);
      // The fabrication handle is a hexadecimal string, so "1A" parses to 26 and becomes the
      // AutoCAD handle used for the lookup.
      Int64 high = Convert.ToInt64(aoid.Handle, 16);
      Autodesk.AutoCAD.DatabaseServices.Handle h =
          new Autodesk.AutoCAD.DatabaseServices.Handle(high);

      return db.GetObjectId(false, h, 0);
    }

    public static List<ElementId> GetTemporarySections(Document document)
    {
      if(null != document)
      {
        // A document with no entry gets a new empty list that is not stored, so adding to it
        // changes nothing. A known document gets the stored list itself, so changes to it persist.
        // A null document returns null.
        return (false == dictTemporarySections.Keys.Contains(document)) ? new List<ElementId>() :
            dictTemporarySections[document];
      }
      return null;
    }
  }
}
