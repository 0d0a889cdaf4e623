/*
 * Keeps fabrication data in step with Revit copy and paste of steel elements, keyed by a cut id
 * that identifies one copy. On copy, the elements that carry an external handle get a
 * CopyPasteDataEx entry, and their CAD objects and related objects are written into a separate
 * database with Wblock. On paste, BeforePasteElements marks the target as pasting, adding
 * fabrication data if it lacks any. OnPasteElements then registers the new ids and inserts the
 * stored database, collecting handle mappings through ObjectsInserted. The singleton's dictionary
 * and CurrentCutId are shared by every call, including dummy-parent replacement and cut removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AdvanceSteel.CADAccess;

namespace Autodesk.SteelConnectionsDB
{
  internal class CopyPasteManagerEx
  {
    /// <summary>
    /// The one shared instance, so _data and CurrentCutId persist from the copy call to the later
    /// paste calls.
    /// </summary>
    public static CopyPasteManagerEx Instance
    {
      get { return _instance;  }
    }

    /// <summary>
    /// True only for a non-empty id that a copy recorded in _data; Guid.Empty always gives false.
    /// </summary>
    public bool HasCutting(Guid cutId)
    {
      bool rc=false;
      if (cutId!=Guid.Empty)
      {
        rc = _data.ContainsKey(cutId);
      }
      return rc;
    }
  
    /// <summary>
    /// Does nothing when the source has no attachments or nothing was copied. Pending tasks run
    /// first so the fabrication model is current, DuringCopy is set around the work, and the cut
    /// becomes current.
    /// </summary>
    public void OnCopyElements(Document sourceDoc, ISet<ElementId> arrIdsCopied, Guid cutId)
    {
      var attachments = SteelModelManager.Instance.GetAttachments(sourceDoc);
      if (attachments != null)
      {
        if (arrIdsCopied.Count > 0)
        {
          SCAssert.Assert
            (!IsReplaceDummyParentsActive(),
            "Paste stage should be inactive!");

          SteelModelManager.Instance.ExecuteAllTasks(sourceDoc, true);

          SteelModelSyncState.Instance(sourceDoc).DuringCopy = true;
          Instance.CurrentCutId = cutId;

          //verify if the copied objects have the extended data
          var copiedElemsIds = new List<ElementId>();

          // Keeps only elements with a non-blank external handle; with no RevitLink the list stays
          // empty.
          foreach (ElementId id in arrIdsCopied)
          {
            var extLink = attachments.RevitLink;
            if (extLink != null)
            {
              var extHandle = extLink.GetExtHandle(id);
              if (!string.IsNullOrWhiteSpace(extHandle))
              {
                copiedElemsIds.Add(id);
              }
            }
          }

          // All material ids of the source document are recorded with the copy data, not just
          // those of the copied elements.
          var rvtMaterialsIds = SteelElementProperties.GetAllRevitMaterialsIds(sourceDoc).ToList();

          // The cut only gets an entry in _data when at least one element qualified; otherwise
          // HasCutting stays false for it and later paste calls return early.
          if (copiedElemsIds.Count > 0)
          {
            var cpData = Instance.CreateCopyPasteData(cutId);
            Instance.CopyToClipboard(sourceDoc, copiedElemsIds, rvtMaterialsIds, cpData);
          }

          SteelModelSyncState.Instance(sourceDoc).DuringCopy = false;
        }
      }
    }

    /// <summary>
    /// Each source-to-target pair is registered as a steel element when the pasted element has
    /// steel properties, or as a material when it is a Revit Material; other elements are skipped.
    /// Reads the current cut's data, so CurrentCutId must already be set.
    /// </summary>
    void RegisterPastedElems(Document doc, IDictionary<ElementId, ElementId> idsMap)
    { 
      foreach (var item in idsMap)
      {
        var elem = doc.GetElement(item.Value);
        var steelElemProp = SteelElementProperties.GetSteelElementProperties(elem);
        if (steelElemProp != null)
        {
          GetCurrentCopyPasteData().RegisterPastedElement(item.Key, item.Value);
        }
        else
        {
          if (elem is Autodesk.Revit.DB.Material)
          {
            GetCurrentCopyPasteData().RegisterPastedMaterial(item.Key, item.Value);
          }
        }
      }
    }
    
    /// <summary>
    /// Shared gate for BeforePasteElements and OnPasteElements: rejects a null document, a cut this
    /// manager did not record, and a target in sketch mode.
    /// </summary>
    public bool CanPasteElements(Document targetDoc, Guid cutId)
    {
      if (targetDoc == null)
      {
        return false;
      }

      if (!Instance.HasCutting(cutId))//this is not our cut/ copy
      {
        return false;
      }

      //make sure that Revit API will not crash in Plugin::Update();
      if (SteelModelManager.Instance.UIProxy != null && SteelModelManager.Instance.UIProxy.IsInSketchMode(targetDoc))
      {
        return false;
      }

      return true;
    }

    public void BeforePasteElements(Document targetDoc, Guid cutId)
    {
      if (!CanPasteElements(targetDoc, cutId))
        return;

      // A target without fabrication data gets it added here; if that fails attachments stays null
      // and the paste is not marked.
      var attachments = SteelModelManager.Instance.GetAttachments(targetDoc);
      if (attachments == null)
      {
        attachments = TryToAddfabricationDataOnPaste(targetDoc, cutId);
      }

      if (attachments != null)
      {
        SteelModelSyncState.Instance(targetDoc).DuringPaste = true;
        Instance.CurrentCutId = cutId;        
      }
    }

    /// <summary>
    /// Relies on BeforePasteElements having made this cut current, since HandlePastedRvtElements
    /// reads the current cut's data. Afterwards the document's current database is set back to the
    /// attachments' Db and DuringPaste is cleared.
    /// </summary>
    public void OnPasteElements(Document targetDoc, Guid cutId, IDictionary<ElementId, ElementId> idsMap)
    {
      if (!CanPasteElements(targetDoc, cutId))
        return;

      SCAssert.Assert
      (!IsReplaceDummyParentsActive(),
      "Paste stage should be inactive!");

      var attachments = SteelModelManager.Instance.GetAttachments(targetDoc);
      if (attachments != null)
			{
        HandlePastedRvtElements(targetDoc, idsMap);
        attachments.ASDoc.CurrentDatabase = attachments.Db;    
        SteelModelSyncState.Instance(targetDoc).DuringPaste = false;
      }
		}

    /// <summary>
    /// An empty map returns before any PasteDbUtl exists; the first non-empty call creates it,
    /// which makes IsReplaceDummyParentsActive true.
    /// </summary>
    public void OnReplaceDummyParents(Document targetDoc, ElementId elemId, bool accepted, IDictionary<Guid, Guid> guidMap)
    {
      if (guidMap.Count() == 0)
      {
        return;
      }

      if (GetCurrentCopyPasteData().PasteUtil == null)
      {
        GetCurrentCopyPasteData().PasteUtil = new PasteDbUtl();
      }
      GetCurrentCopyPasteData().PasteUtil.OnReplaceDummyParents(targetDoc, elemId, accepted, guidMap);
    }

    /// <summary>
    /// Runs only while the current cut has a PasteUtil; pending tasks are executed without links
    /// before the data object finishes the replacement.
    /// </summary>
    public void AfterReplaceDummyParents(Document targetDoc)
    {
      if (!IsReplaceDummyParentsActive())
      {
        return;
      }

      CopyPasteDataEx cpData = GetCurrentCopyPasteData();
      if (cpData == null)
      {
        return;
      }

      var execLinks = false;
      SteelModelManager.Instance.ExecuteAllTasks(targetDoc, execLinks);

      cpData.AfterReplaceDummyParents(targetDoc);
    }

    /// <summary>
    /// Unknown ids are ignored. When the removed cut is the current one, CurrentCutId goes back to
    /// Guid.Empty.
    /// </summary>
    public void OnCutWillBeDestroyed(Guid cutId)
    {
      CopyPasteDataEx cp = null;
      if (_data.TryGetValue(cutId, out cp))
      {
        cp.OnRemoveCutting();
        _data.Remove(cutId);
        if (CurrentCutId == cutId)
        {
          CurrentCutId = Guid.Empty;
        }
      }
    }
    
    /// <summary>
    /// Overwrites any entry already stored for the same cut id without calling OnRemoveCutting on
    /// it.
    /// </summary>
    private CopyPasteDataEx CreateCopyPasteData(Guid cutId)
    {
      var rc = new CopyPasteDataEx { };
      _data[cutId] = rc;
      return rc;
    }

    static CopyPasteManagerEx _instance=new CopyPasteManagerEx();
    readonly Dictionary<Guid, CopyPasteDataEx> _data = new Dictionary<Guid, CopyPasteDataEx>();
    /// <summary>
    /// Cut of the copy or paste in progress; Guid.Empty means none.
    /// </summary>
    Guid CurrentCutId
    {
      get; set;
    }
    private CopyPasteManagerEx() {}

    /// <summary>
    /// Returns quietly when copying produced no CopyDb. Registration runs ahead of the insert and
    /// remap in PasteFromClipboard. Exceptions are reported through SCAssert and swallowed.
    /// </summary>
    public void HandlePastedRvtElements(Document targetDoc, IDictionary<ElementId, ElementId> idsMap)
    {
      var cpData = GetCurrentCopyPasteData();
      if (cpData == null)
      {
        SCAssert.Assert(false, "No CopyPasteData object");
        return;
      }

      if (cpData.CopyDb == null)
      {
        return;
      }

      try
      {
        RegisterPastedElems(targetDoc, idsMap);
        PasteFromClipboard(targetDoc, cpData);
      }
      catch (Exception ex)
      {
        SCAssert.Assert(false, ex);
      }
    }

    public void CopyToClipboard(Document sourceDoc, IList<ElementId> copiedElems, IList<ElementId> rvtMaterials, CopyPasteDataEx cpData)
    {
      if (copiedElems.Count == 0)
        return; // Nothing to copy.

      //init in a read only transaction to avoid the creation of an extra undo transaction 
      using (var readOnlyTrsc = new FabricationReadOnlyTransaction(sourceDoc))
      {
        // Create a clipboard for Fabrication data and ...
        cpData.InitOrigId2OrigHandle(sourceDoc, copiedElems);


        cpData.InitOrigMatId2OrigUniqueId(sourceDoc, rvtMaterials);

        // Wblock takes an ObjectIdCollection, so the gathered ids are moved into one.
        var objIdCol = new ObjectIdCollection();
        var acadObjsIds = GetAcadEntsIds(sourceDoc, copiedElems).ToList();
        foreach (ObjectId id in acadObjsIds)
          objIdCol.Add(id);

        // Copy fabrication data into a block, the block data represents the clipboard.
        SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(sourceDoc);
        if (attachments != null)
        {
          try
          {
            // Copies the collected objects into a new database based at the origin; that database
            // is the clipboard kept in CopyDb.
            cpData.CopyDb = HostApplicationServices.WorkingDatabase.Wblock(objIdCol, Point3d.Origin);
          }
          catch (Exception ex)
          {
            SCAssert.Assert(false, ex);
          }
        }
      }
    }

    public void PasteFromClipboard(Document targetDoc, CopyPasteDataEx cpData)
    {
      //execute tasks before pasting, to make sure that all attachments are up to date
      var executeLinks = true;
      SteelModelManager.Instance.ExecuteAllTasks(targetDoc, executeLinks);

      SteelAttDocument attachments = SteelModelManager.Instance.GetAttachments(targetDoc);

      if (attachments != null)
      {
        using (var iniTrans = new FabricationTransaction(targetDoc, false, "Paste fabrication data", true, false))
        {
          Autodesk.AdvanceSteel.DocumentManagement.OpenDatabase acadDb = attachments.Db; 
          // Attached only around the insert so each ObjectsInserted id mapping lands in the
          // current cut's data; it is detached even when the insert throws, because the catch
          // swallows the exception.
          acadDb.ObjectsInserted += AcadEvent_PasteDb_Handler;
          try
          {
            if (cpData.CopyDb != null)
            {
              // The identity matrix keeps positions unchanged, and true leaves the clipboard
              // database intact so it can be inserted again.
              HostApplicationServices.WorkingDatabase.Insert(Matrix3d.Identity, cpData.CopyDb, true);
            }
          }
          catch (System.Exception exc)
          {
            SCAssert.Assert(false, exc);
          }
          acadDb.ObjectsInserted -= AcadEvent_PasteDb_Handler;

          // The uid map is handed to the transaction before the remap and the commit.
          iniTrans.OldNewObjectsDictionary = cpData.CopyPasteUidsMap;

          cpData.RemapExtObjectIdForPastedElem(targetDoc);          
          iniTrans.Commit();
        }
        attachments.PurgeASModel();
      }
    }

    /// <summary>
    /// Acts only on cuts this manager recorded, adding fabrication data without saving or backup.
    /// The finally block clears DuringPaste whenever no attachments were obtained, including after
    /// an exception.
    /// </summary>
    SteelAttDocument TryToAddfabricationDataOnPaste(Document TargetDoc, Guid cutId)
    {
      SteelAttDocument attachments = null;
      if (Instance.HasCutting(cutId))//paste only our operation
      {
        try
        {
          bool saveChanges = false;
          bool isBackup = false;

          FabricationDataHelper.AddFabricationData(TargetDoc, null, saveChanges, isBackup);
          attachments = SteelModelManager.Instance.GetAttachments(TargetDoc);
          
          SCAssert.Assert(attachments != null, "Cannot add fabrication data!");
          SteelModelSyncState.Instance(TargetDoc).DuringPaste = true;
        }
        catch (Exception ex)
        {
          SCAssert.Assert(false, ex);
        }
        finally
        {
          if (attachments == null)
          {
            SteelModelSyncState.Instance(TargetDoc).DuringPaste = false;
          }
        }
      }
      return attachments;
    }

    /// <summary>
    /// Maps Revit elements to CAD object ids: first each element's own representation, then that of
    /// every related object found by CloneController. Elements without an external object id are
    /// skipped.
    /// </summary>
    ICollection<ObjectId> GetAcadEntsIds(Document doc, ICollection<ElementId> elemIds)
    {
      var acadObjsIds = new List<ObjectId>();
      
      var extObjsIds = new List<ExtObjectId>();
      foreach (ElementId id in elemIds)
      {
        Element rvtElem = doc.GetElement(id);
        SCAssert.Assert(rvtElem != null, "Cannot open the Revit element !");
        if (rvtElem != null)
        {
          ExtObjectId extObjId = rvtElem.GetExtObjectId(doc);
          SCAssert.Assert(extObjId != null, "The external object id is null !");
          if (extObjId != null)
            extObjsIds.Add(extObjId);
        }
      }

      // For example, if none of three copied elements has an external object id, the empty list is
      // returned and nothing is cloned.
      if (extObjsIds.Count == 0)
        return acadObjsIds;

      // A set of handles, so a related object reached from several elements is resolved once.
      var relatedEntities = new HashSet<string>();

      var allEntitiesAndRelated = new List<FilerObject>();
      foreach (var extObj in extObjsIds)
      {
        FilerObject entity = SteelModelManager.Instance.GetASObject(doc, extObj);
        if (entity != null)
        {
          var entsToClone = new List<FilerObject> { entity };
          allEntitiesAndRelated.AddRange(CloneController.GetRelatedObjects(entsToClone));
        }
      }

      foreach (var relObj in allEntitiesAndRelated)
      {
        relatedEntities.Add(relObj.Handle);
      }

      if (extObjsIds.Count > 0)
      {
        foreach (var extObj in extObjsIds)
        {
          FilerObject entity = SteelModelManager.Instance.GetASObject(doc, extObj);
          SCAssert.Assert(entity != null, "Cannot open the AS filer object !");
          if (entity != null)
          {
            // Only a non-null representation id is used; its old id is turned into an AutoCAD
            // ObjectId.
            Autodesk.AdvanceSteel.CADLink.Database.ObjectId tmpObj = DatabaseManager.GetReprId(entity);
            if (!tmpObj.IsNull())
            {
              //add it to the set of acad objects
              var acadObj = new Autodesk.AutoCAD.DatabaseServices.ObjectId(tmpObj.AsOldId());
              acadObjsIds.Add(acadObj);
            }
          }
        }

        foreach (var relEntityHandle in relatedEntities)
        {
          FilerObject relEntity = SteelModelManager.Instance.GetASObject(doc, relEntityHandle);
          SCAssert.Assert(relEntity != null, "Cannot open the AS filer object !");
          if (relEntity != null)
          {
            Autodesk.AdvanceSteel.CADLink.Database.ObjectId tmpObj = DatabaseManager.GetReprId(relEntity);
            if (!tmpObj.IsNull())
            {
              var acadObj = new Autodesk.AutoCAD.DatabaseServices.ObjectId(tmpObj.AsOldId());
              acadObjsIds.Add(acadObj);
            }
          }
        }
      }

      return acadObjsIds;
    }

    /// <summary>
    /// Static so it can be attached to the database event; it forwards each mapping to the current
    /// cut's data.
    /// </summary>
    internal static void AcadEvent_PasteDb_Handler(object sender, Autodesk.AdvanceSteel.DocumentManagement.IdMappingEventArgs args)
    {
      Instance.GetCurrentCopyPasteData().InitCopyHandle2PasteHandle(args);      
    }

    /// <summary>
    /// Active only when a cut is current, recorded in _data, and has a PasteUtil, which
    /// OnReplaceDummyParents creates.
    /// </summary>
    public bool IsReplaceDummyParentsActive()
    {
      if (CurrentCutId==Guid.Empty)
      {
        return false;
      }

      CopyPasteDataEx cp = null;
      if (!_data.TryGetValue(CurrentCutId, out cp))
      {
        return false;
      }
      return cp.PasteUtil != null;      
    }

    /// <summary>
    /// A missing entry raises an assertion and yields null, which HandlePastedRvtElements and
    /// AfterReplaceDummyParents check for.
    /// </summary>
    public CopyPasteDataEx GetCurrentCopyPasteData()
		{
      CopyPasteDataEx cp = null;
      if (!_data.TryGetValue(CurrentCutId, out cp))
      {
        SCAssert.Assert(false, "Current copy/paste data is null !");
      }
      return cp;
    }
  }
}
