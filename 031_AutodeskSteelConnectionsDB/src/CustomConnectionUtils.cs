/*
 * Builds an Advance Steel user-defined connection template from a Revit structural connection
 * handler, stores it as a DWG file in the temp folder with its bytes and hash, and recreates
 * connection instances from such files. Revit references and GUIDs are mapped to Advance Steel
 * object ids through the attachment document's Revit link handles. FilterDrivers then splits the
 * beams and picks the beam end nearest the handler origin. CreateUserDefinedTemplate clones the
 * objects into a new CAD database, builds the template there and hands it to
 * GetTemplateConnectionBinaryData, which writes the GUID-named temp file and reads back bytes and
 * hash. SaveUserConnectionTemplateDb later restores that file from the Revit type's stored data
 * when it is missing or its hash differs. Several methods switch the current CAD database and
 * restore the previous one, and template databases are torn down with CloseInput, DestroyDatabase
 * and ReleaseDatabase in that order.
 */
using System.Linq;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using Autodesk.Revit.DB.Steel;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.Revit.DB.ExtensibleStorage;
using AdSchemaCS;
using System.IO;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.SteelConnections.ASRvtGeomConversions;
using Autodesk.AdvanceSteel.CADLink;
using Autodesk.SteelConnections.ASRvtModeler;
using AdClassTypeFilter = Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter;
using Document = Autodesk.AdvanceSteel.DocumentManagement.Document;
using RvtDocument = Autodesk.Revit.DB.Document;
using ADCADLinkAccess = Autodesk.AdvanceSteel.CADLink.Database;

namespace Autodesk.SteelConnectionsDB
{
  /// <summary>
  /// Stateless static helpers; the only state they share is the current CAD database of the current
  /// document, the open template databases found by file name, and the template files in the temp
  /// folder.
  /// </summary>
  internal class CustomConnectionUtils
    {
    /// <summary>
    /// Returns true only when a template was built whose binary data is non-null and whose hash is
    /// non-empty, and, if createInstance is set, an instance was also created and its unique id
    /// attached to the handler. The out values are always assigned: templInfo stays null on early
    /// exits, and rejectedDrivenMembersPos starts as an empty list.
    /// </summary>
    public static bool CreateASUserConnTemplateFromRvtSCH(RvtDocument doc, StructuralConnectionHandler rvtSCH,
      System.Collections.Generic.List<Reference> createdObjects, System.Collections.Generic.List<Reference> removedObjects,
      SteelAttDocument att, bool createInstance,
      out CustomTemplateInfo templInfo,
      out System.Collections.Generic.IList<int> rejectedDrivenMembersPos)
    {
      bool res = false;
      templInfo = null;
      rejectedDrivenMembersPos = new System.Collections.Generic.List<int>();

      // Null input returns before any mapping, leaving templInfo null and the rejected list empty.
      if (doc == null || rvtSCH == null || att == null)
      {
        return false;
      }

      //get the supported connection types for this input
      ElementId rvtSchTypeId = rvtSCH.GetTypeId();
      // A handler whose type is not a StructuralConnectionHandlerType cannot give the family name
      // used as the template name, so the call fails.
      StructuralConnectionHandlerType rvtSCHType = doc.GetElement(rvtSchTypeId) as StructuralConnectionHandlerType;
      if (rvtSCHType == null)
      {
        return false;
      }

      string name = rvtSCHType.FamilyName;

      // get members in each list
      IList<Reference> fullMembers = SteelConnectionUtil.GetInputMemberInfos(rvtSCH);
      // References without an Advance Steel handle are dropped during mapping, so these lists can
      // be shorter than the reference lists they come from.
      System.Collections.Generic.List<ObjectId> fullAsMembers =
        GetASObjectIdsFromMemberInfos(fullMembers, att).ToList();

      System.Collections.Generic.List<ObjectId> createdList =
        GetASObjectIdsFromMemberInfos(createdObjects, att).ToList();
      System.Collections.Generic.List<ObjectId> removedList =
        GetASObjectIdsFromMemberInfos(removedObjects, att).ToList();

      CustomConnectionInput connInput;
      // okBeams is false as soon as any input member does not open as a Beam; beam ends are chosen
      // relative to the handler origin.
      bool okBeams = FilterDrivers(fullAsMembers,
        rvtSCH.GetOrigin().ToPoint(),
        out connInput);

      // The driven and removed lists are replaced by the created and removed objects of this call
      // even when okBeams is false; they are only used if the check below passes.
      connInput._drivens = createdList;
      connInput._removedObjs = removedList;

      OpenDatabase templOpenDb = null;
      // A template is attempted only when all inputs are beams and there is at least one created
      // object and one beam.
      if (okBeams && connInput._drivens.Count > 0 && connInput._beams.Count > 0)
      {
        System.Collections.Generic.List<ObjectId> rejectedDrivenMembers;
        templOpenDb = CreateUserDefinedTemplate(name, connInput, att, out rejectedDrivenMembers);
        if (templOpenDb != null) // get all the content from dwg db
        {
          //get the template file save it to model, and do any updates to rvt
          GetTemplateConnectionBinaryData(templOpenDb, att,
            rvtSCHType, out templInfo);
          //check if user has written data to save to the created template
          if (templInfo != null)
          {
            // Both checks must pass for success; missing data or an empty hash only raises an
            // assertion and leaves res false.
            if (templInfo._binaryData != null)
            {
              if (!string.IsNullOrEmpty(templInfo._hash))
              {
                res = true;
              }
              else
              {
                SCAssert.Assert(false, "Invalid hash for user defined template.");
              }
            }
            else
            {
              SCAssert.Assert(false, "Invalid template binary data.");
            }
          }

          // Rejected ids are turned into positions in connInput._drivens; an id not found there is
          // skipped. The positions are filled even when res ends up false.
          foreach (ObjectId rejectedAsId in rejectedDrivenMembers)
          {
            int pos = connInput._drivens.IndexOf(rejectedAsId);
            if (pos > -1)
            {
              rejectedDrivenMembersPos.Add(pos);
            }
          }
        }

      }

      if (res)
      {
        // The instance is built from the template database, which is still open, using all mapped
        // members and the beam ends from FilterDrivers.
        if (createInstance && templOpenDb != null)
        {
          UserDefinedConnectionInstance inst = null;
          // The result of the cast is null when CreateFrom returns some other type, and that
          // counts as a failure.
          inst = UserDefinedConnectionInstance.CreateFrom(templOpenDb, name,
            fullAsMembers, connInput._beamEnds) as UserDefinedConnectionInstance;

          if (inst != null)
          {
            //match all members on RH SCH input
            res = SteelElementProperties.AddToElement(rvtSCH,
              inst.GetUniqueId(), false);
          }
          else
          {
            res = false;
          }
        }
      }
      return res;
    }
    /// <summary>
    /// Recreates a connection instance from a template DWG on disk for an existing handler. The
    /// points in jointInputInformation are not used; beam ends come from rvtSCHOrigin. Every false
    /// result after the att check, including the case where no member maps to an Advance Steel
    /// object, posts ConnectionFailedWarning on the handler.
    /// </summary>
    public static bool CreateASUserConnTemplateInstanceFromRvtSCH(RvtDocument doc, ElementId rvtSCHId, SteelAttDocument att, Guid asUid,
      System.Collections.Generic.List<Tuple<Guid, Point3d>> jointInputInformation, Point3d rvtSCHOrigin,
      string templateName, string templateDWGFullFilePath)
    {
      bool res = false;
      if (att == null)
      {
        return res;
      }

      try
      {
        // Existing warnings on the handler are cleared and flushed first. A failure of this call
        // posts a fresh warning at the end.
        RvtExtWarnings.ClearWarnings(doc, rvtSCHId);
        RvtExtWarnings.FlushWarnings(doc, rvtSCHId);

        System.Collections.Generic.List<Guid> asMembIds = new System.Collections.Generic.List<Guid>();
        foreach (Tuple<Guid, Point3d> tuple in jointInputInformation)
        {
          asMembIds.Add(tuple.Item1);
        }

        // GUIDs without an Advance Steel handle are skipped. If none map, res stays false.
        List<ObjectId> fullAsMembers = GetASObjectIdsFromRevitIds(asMembIds, att);

        if (fullAsMembers.Count > 0)
        {
          Document doc2 = null;
          OpenDatabase templOpenDb = CreateUserConnectionTemplateDbFromFile(templateDWGFullFilePath, out doc2);
          if (templOpenDb != null)
          {
            CustomConnectionInput connInput;

            // If any member is not a beam, no instance is created. The template database is still
            // torn down below.
            bool okBeams = FilterDrivers(fullAsMembers, rvtSCHOrigin, out connInput);

            if (okBeams)
            {
              UserDefinedConnectionInstance templ = UserDefinedConnectionInstance.CreateFrom(templOpenDb, templateName, fullAsMembers, connInput._beamEnds) as UserDefinedConnectionInstance;

              if (templ != null)
              {
                // we must reset the UID since user might have accidentally
                //deleted the AS object and the revit external element does not exist anymore
                if (asUid != Guid.Empty)
                {
                  templ.SetUniqueId(asUid);
                }

                res = true;
              }
            }

            // Teardown runs whether or not the instance was created, so the template database
            // opened from the file does not outlive this call.
            templOpenDb.CADDatabase.CloseInput(true);
            DocumentManager.DestroyDatabase(templOpenDb.CADDatabase);
            templOpenDb.CADDatabase.ReleaseDatabase();
            templOpenDb = null;
          }
          else
          {
            SCAssert.Assert(false, "Can't create user defined connection template instance!");
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are asserted and turned into a false result, which leads to the warning
        // below.
        SCAssert.Assert(false, ex);
        res = false;
      }

      if (!res)
      {
        RvtExtWarnings.PostWarning(doc, rvtSCHId,
          RvtExtWarnings.ConnectionFailedWarning);
      }
      return res;
    }
    /// <summary>
    /// Returns the handler type's family name, or an empty string when the id is not a handler or
    /// its type cannot be resolved.
    /// </summary>
    public static string GetSCHTypeFamilyName(RvtDocument doc, ElementId rvtSCHId)
    {
      string res = "";
      StructuralConnectionHandler rvtSCH = doc.GetElement(rvtSCHId) as StructuralConnectionHandler;
      if (rvtSCH != null)
      {
        ElementId rvtSchTypeId = rvtSCH.GetTypeId();
        StructuralConnectionHandlerType rvtSCHType = doc.GetElement(rvtSchTypeId) as StructuralConnectionHandlerType;
        if (rvtSCHType != null)
        {
          res = rvtSCHType.FamilyName;
        }
      }
      return res;
    }
    /// <summary>
    /// Returns false if any member is itself a structural connection handler without steel element
    /// properties, or if adding fabrication data fails for any element. Null references and invalid
    /// element ids are ignored. Fabrication data is added only after the loop finishes without
    /// meeting a nested handler. For example, with the input [beam without data, nested handler]
    /// the result is false and nothing is added.
    /// </summary>
    public static bool CheckFabricationData(RvtDocument doc, IList<Reference> members)
    {
      bool res = true; // return value - are we creating Fabrication data or not
      List<Element> membersWithoutFabrDataToAdd = new List<Element>();

      foreach (Reference memberInfo in members)
      {
        if (memberInfo != null && memberInfo.ElementId != ElementId.InvalidElementId)
        {
          SteelElementProperties data = SteelElementProperties.GetSteelElementProperties(doc.GetElement(memberInfo.ElementId));
          if (data == null)
          {
            Element element = doc.GetElement(memberInfo.ElementId);
            if (element is StructuralConnectionHandler) // nested SCH member found, we will not go on
            {
              res = false;
              break;
            }
            // arm the flag that we should add fabrication data - it is possible later to add some already created nested members 
            membersWithoutFabrDataToAdd.Add(element);
          }
        }
      }

      if (res && membersWithoutFabrDataToAdd.Count() > 0)
      {
        // A non-empty failed-id list turns the result false. Members without data were only
        // collected and have data added here.
        IList<ElementId> failedIds = FabricationDataHelper.AddFabricationData(doc, membersWithoutFabrDataToAdd, false, false);
        if (failedIds != null && failedIds.Count > 0)
        {
          res = false; // if we failed to add fabrication data we cannot create the joint on element that should have fabrication data
        }
      }
      return res;
    }
    /// <summary>
    /// Builds the template in a new database and returns it, or returns null after tearing it down.
    /// Inputs are classified by beam count and cloned together with the driven and removed objects.
    /// The cloned beams are then opened and the CreateTemplate overload for one, two or three beams
    /// is called. Driven objects that the created connection did not take are reported through
    /// createdObjsRejected. The current document's database is restored in the finally block,
    /// because cloning makes the new template database current.
    /// </summary>
    private static OpenDatabase CreateUserDefinedTemplate(string name,
      CustomConnectionInput ci, SteelAttDocument eat, out System.Collections.Generic.List<ObjectId> createdObjsRejected)
    {
      System.Collections.Generic.List<ObjectId> allNewObjsList = new System.Collections.Generic.List<ObjectId>();
      createdObjsRejected = new System.Collections.Generic.List<ObjectId>();

      // situation is 0 for one beam, 2 for two, 3 for three, and stays -1 for any other count; the
      // switch below has no case for -1.
      int situation = -1;//unknown
      List<ObjectId> inputObjs;
      AnalyzeCustomConnectionInputObjects(ci, out inputObjs, out situation);

      allNewObjsList.AddRange(inputObjs);

      // Driven and removed objects are cloned only for a recognised beam count. With -1 the list
      // holds no inputs at all.
      if (situation > -1)
      {
        allNewObjsList.AddRange(ci._drivens);
        allNewObjsList.AddRange(ci._removedObjs);
      }

      //create output container and template document
      OpenDatabase templOpenDb = null;

      // The current database is captured before cloning switches it, so the finally block can
      // restore it.
      using (Document eatDoc = DocumentManager.GetCurrentDocument())
      {
        OpenDatabase eatDb = eatDoc.CurrentDatabase;

        Document templDoc = null;
        try
        {
          bool jointCreated = false;
          UserDefinedConnection udc = null;
          // Cloning rewrites the entries of ci._beams in place to the ids of the cloned beams.
          // That is why DatabaseManager.Open below opens objects in the template database.
          templOpenDb = CloneCustomConnectionObjectsToNewDb(allNewObjsList, ci,
            out templDoc);

          //modify inputs
          using (DocumentAccess docDA = new DocumentAccess(templDoc, false))
          {
            switch (situation)
            {
              // The single-beam overload also takes the beam end chosen by FilterDrivers. The two-
              // and three-beam overloads take no ends.
              case 0:
                {
                  Beam inputBeam1 = null;
                  FilerObject filBeam = DatabaseManager.Open(ci._beams[0]);
                  if ((null != filBeam) && (filBeam is Beam))
                  {
                    inputBeam1 = filBeam as Beam;
                  }

                  if (inputBeam1 != null)
                  {
                    udc = UserDefinedConnection.CreateTemplate(templOpenDb, name,
                      inputBeam1, ci._beamEnds[0], ci._drivens);
                  }
                  else
                  {
                    SCAssert.Assert(false, "Invalid input beam");
                  }
                  break;
                }
              case 2:
                {
                  Beam inputBeam1 = null;
                  FilerObject filBeam = DatabaseManager.Open(ci._beams[0]);
                  if ((null != filBeam) && (filBeam is Beam))
                  {
                    inputBeam1 = filBeam as Beam;
                  }
                  Beam inputBeam2 = null;
                  FilerObject filBeam2 = DatabaseManager.Open(ci._beams[1]);
                  if ((null != filBeam2) && (filBeam2 is Beam))
                  {
                    inputBeam2 = filBeam2 as Beam;
                  }
                  if (inputBeam1 != null && inputBeam2 != null)
                  {
                    udc = UserDefinedConnection.CreateTemplate(templOpenDb, name,
                         inputBeam1, inputBeam2, ci._drivens);
                  }
                  else
                  {
                    SCAssert.Assert(false, "Invalid input beam(s)");
                  }
                  break;
                }
              case 3:
                {
                  Beam inputBeam1 = null;
                  FilerObject filBeam = DatabaseManager.Open(ci._beams[0]);
                  if ((null != filBeam) && (filBeam is Beam))
                  {
                    inputBeam1 = filBeam as Beam;
                  }
                  Beam inputBeam2 = null;
                  FilerObject filBeam2 = DatabaseManager.Open(ci._beams[1]);
                  if ((null != filBeam2) && (filBeam2 is Beam))
                  {
                    inputBeam2 = filBeam2 as Beam;
                  }
                  Beam inputBeam3 = null;
                  FilerObject filBeam3 = DatabaseManager.Open(ci._beams[2]);
                  if ((null != filBeam3) && (filBeam3 is Beam))
                  {
                    inputBeam3 = filBeam3 as Beam;
                  }
                  if (inputBeam1 != null && inputBeam2 != null && inputBeam3 != null)
                  {
                    udc = UserDefinedConnection.CreateTemplate(templOpenDb, name,
                      inputBeam1, inputBeam2, inputBeam3, ci._drivens);
                  }
                  else
                  {
                    SCAssert.Assert(false, "Invalid input beam(s)");
                  }
                  break;
                }
            }

            // Rejected drivens are those missing from the connection's own driven list. For
            // example, drivens {a, b, c} and udc.Drivens {a, c} give [b].
            if (udc != null)
            {
              jointCreated = true;

              // retrieve the dependent objects that have not been included into the template and report that information
              createdObjsRejected = ci._drivens.Where(delegate (ObjectId x)
     {
       return (!udc.Drivens.Contains(x));
     }).ToList();

            }
            // The access is committed even when no connection was created; in that case the
            // database is torn down right after.
            docDA.Commit();
          }

          // Without a created connection the cloned database is destroyed, so the caller receives
          // null.
          if (!jointCreated)
          {
            templOpenDb.CADDatabase.CloseInput(true);
            DocumentManager.DestroyDatabase(templOpenDb.CADDatabase);
            templOpenDb.CADDatabase.ReleaseDatabase();
            templOpenDb = null;
          }
        }
        catch (Exception eEx)
        {
          // Exceptions are asserted and swallowed; a database cloned before the failure is torn
          // down so null is returned.
          SCAssert.Assert(false, "Cannot create template", eEx);
          if (templOpenDb != null)
          {
            templOpenDb.CADDatabase.CloseInput(true);
            DocumentManager.DestroyDatabase(templOpenDb.CADDatabase);
            templOpenDb.CADDatabase.ReleaseDatabase();
            templOpenDb = null;
          }
        }
        finally
        {
          // The previous database is restored only if it is no longer current, whether the method
          // succeeded or failed.
          if (eatDoc.CurrentDatabase != eatDb)
          {
            SteelDwgServices.Instance.Enabler.SetCurrentDatabase(eatDb.CADDatabase);
          }
        }
      }
      return templOpenDb;
    }
    /// <summary>
    /// Makes sure the temp DWG for the handler type's template matches the hash stored on the type,
    /// and returns that file's path. It returns an empty string when the handler, type,
    /// attachments, template GUID or hash is missing. An open database for the path is saved if its
    /// file is absent. When its file hash differs, the database and file are discarded. Without an
    /// open database, a matching file is kept; otherwise the file is rewritten from the bytes
    /// stored on the type.
    /// </summary>
    public static string SaveUserConnectionTemplateDb(RvtDocument doc, ElementId rvtSCHId)
    {
      string res = "";
      StructuralConnectionHandler rvtSCH = doc.GetElement(rvtSCHId) as StructuralConnectionHandler;
      if (rvtSCH != null)
      {
        ElementId rvtSchTypeId = rvtSCH.GetTypeId();
        StructuralConnectionHandlerType rvtSCHType = doc.GetElement(rvtSchTypeId) as StructuralConnectionHandlerType;
        if (rvtSCHType != null)
        {
          SteelAttDocument att = SteelModelManager.Instance.GetAttachments(doc);
          if (att != null)
          {
            OpenDatabase templOpenDb = null;
            Document templDoc = null;
            Guid templUniqueId = Guid.Empty;
            if (rvtSCHType.GetCustomConnectionTemplateUniqueId(ref templUniqueId) && templUniqueId != Guid.Empty)
            {
              string storedTemplHash = string.Empty;
              if (rvtSCHType.GetCustomConnectionTemplateDataHash(ref storedTemplHash))
              {//if there is a hash we must have a template
                if (!string.IsNullOrEmpty(storedTemplHash))
                {
                  string localTemplHash = string.Empty;
                  // From here on the return value is the path, even if saving or restoring later
                  // fails; those failures are only asserted.
                  res = GetUserConnectionTemplateFileName(templUniqueId.ToString());
                  //first check for existing template instance in memory
                  templOpenDb = FindTemplateOpenDb(res, out templDoc);
                  if (templOpenDb != null)
                  {
                    if (!File.Exists(res))
                    {
                      // An open template database is written out only when no file exists yet, so
                      // an existing file is never overwritten here.
                      bool success = templOpenDb.CADDatabase.SaveAs(res);
                      if (!success)
                      {
                        string msg = string.Format("Cannot save template file {0} !", res);
                        SCAssert.Assert(false, msg);
                      }
                    }
                    // has it been modified in the meantime - hash values are different,
                    //then close the opened db and check/close the corresponding file
                    localTemplHash = SteelModelUtilities.GetLocalFileHash(res);
                    if (string.Compare(storedTemplHash, localTemplHash) != 0)
                    {
                      // cleanupDbAndFile tears down the open database and deletes its file, so the
                      // next block finds no file and restores it from the stored data.
                      cleanupDbAndFile(att, templUniqueId); // we make sure that we operate on a clean environment
                      templOpenDb = null;
                    }
                  }

                  if (templOpenDb == null)
                  {
                    //step 1 - check for an existing template file corresponding to our hash
                    bool useExisting = false;
                    if (File.Exists(res))
                    {
                      // A hash computed in the open-database branch is reused instead of being
                      // read again.
                      if (string.IsNullOrEmpty(localTemplHash))
                      {
                        localTemplHash = SteelModelUtilities.GetLocalFileHash(res);
                      }
                      //it was changed by somebody - clean it
                      if (string.Compare(storedTemplHash, localTemplHash) != 0)
                      {
                        try
                        {
                          // A failed delete is only asserted; the restore below still targets the
                          // same path.
                          File.Delete(res);
                        }
                        catch (Exception eDel)
                        {
                          SCAssert.Assert(false, "Cannot delete old template file", eDel);
                        }
                      }
                      else
                      {
                        useExisting = true;
                      }
                    }

                    //step 2 - no usable template file - save a new one
                    bool modelSaved = true;

                    if (!useExisting)
                    {
                      int templSize = rvtSCHType.GetCustomConnectionTemplateDataSize();
                      if (templSize > 0)
                      {
                        // The buffer is sized to the stored data size, filled by the type and
                        // written to the template path.
                        using (MarshalBufferManager u = new MarshalBufferManager(templSize))
                        {
                          rvtSCHType.GetCustomConnectionTemplateData(u.Buffer,
                            u.BufferSize);
                          modelSaved = SteelModelUtilities.RestoreModelFromData(u.GetBytes(), res);
                        }
                      }
                    }

                    if (!modelSaved)
                    {
                      SCAssert.Assert(false, "Error saving template to file");
                    }
                  }
                }
                else
                {
                  SCAssert.Assert(false, string.Format("Empty hash for connection template {0}",
                    templUniqueId));
                }
              }
              else
              {
                SCAssert.Assert(false, string.Format("Cannot get hash for custom connection template {0}",
                  templUniqueId));
              }
            }
          }
        }
      }
      return res;
    }
    /// <summary>
    /// Linear search over all documents and their databases for the first one whose file name
    /// equals the given path exactly (ordinal string equality, so paths differing in case do not
    /// match). Databases with an empty file name never match. templDoc is the document that owns
    /// the match, or null.
    /// </summary>
    internal static OpenDatabase FindTemplateOpenDb(string filename, out Document templDoc)
    {
      OpenDatabase templDb = null;
      templDoc = null;

      System.Collections.Generic.List<Document> allDocs = DocumentManager.GetAllDocuments();
      foreach (Document doc in allDocs)
      {
        if (doc != null)
        {
          System.Collections.Generic.List<OpenDatabase> dbOfDoc = doc.Databases.ToList<OpenDatabase>();
          foreach (OpenDatabase db in dbOfDoc)
          {
            string dbFileName = db.CADDatabase.FileName;
            if (dbFileName == filename && !string.IsNullOrEmpty(dbFileName))
            {
              templDb = db;
              templDoc = doc;
              break;
            }
          }
        }
        // The inner break leaves only the database loop; this check stops the document loop too.
        if (templDb != null)
        {
          break;
        }
      }
      return templDb;
    }
    /// <summary>
    /// Creates a new database for the user templates
    /// </summary>
    /// <param name="templDB">Output, the new created database</param>
    /// <param name="templDoc">Output, the document containing the output database</param>
    /// <returns>success status</returns>
    private static bool CreateNewUserConnectionTemplateDb(out OpenDatabase templDB,
      out Document templDoc)
    {
      bool res = false;
      templDB = null;

      // O.K. make a new one 
      ADCADLinkAccess.Database newDb = ADCADLinkAccess.Database.CreateDatabase(true, true);
      // set the current db - this will create the DWG (AutoCAD) document
      SteelDwgServices.Instance.Enabler.SetCurrentDatabase(newDb);

      // After SetCurrentDatabase the current document is the new template document. This method
      // does not restore the previous database, so callers such as CreateUserDefinedTemplate
      // restore it themselves.
      templDoc = DocumentManager.GetCurrentDocument();
      if (newDb != null && templDoc != null)
      {
        templDoc.CurrentCADDatabase = newDb;
        templDB = templDoc.CurrentDatabase;
        if (templDB != null)
        {
          res = true;
        }
      }
      return res;
    }
    /// <summary>
    /// Creates an user connection template from a file on disk
    /// </summary>
    /// <param name="filename">The file on disk</param>
    /// <returns>the Database object or null</returns>
    internal static OpenDatabase CreateUserConnectionTemplateDbFromFile(string filename,
      out Document templDoc)
    {
      OpenDatabase templDB = null;
      templDoc = null;

      // A missing file, or a database that cannot open the file, is asserted and returns null with
      // templDoc null.
      if (File.Exists(filename))
      {
        using (Document eatDoc = DocumentManager.GetCurrentDocument())
        {
          //preserve current active database in current document
          OpenDatabase eatDb = eatDoc.CurrentDatabase;
          //create new database for template
          ADCADLinkAccess.Database newDb = ADCADLinkAccess.Database.CreateDatabase(false, true);
          if (newDb != null && newDb.Open(filename))
          {
            // set the current db - this will create the DWG document
            SteelDwgServices.Instance.Enabler.SetCurrentDatabase(newDb);

            // The current document at this point is the template's document. Its database is
            // captured, and the caller's active database is set back before returning.
            templDoc = DocumentManager.GetCurrentDocument();
            if (templDoc != null)
            {
              templDoc.CurrentCADDatabase = newDb;
              templDB = templDoc.CurrentDatabase;
            }
            //restore current active database from current document
            SteelDwgServices.Instance.Enabler.SetCurrentDatabase(eatDb.CADDatabase);
          }
          else
          {
            string msg = string.Format("Cannot create database for {0}.", filename);
            SCAssert.Assert(false, msg);
          }
        }
      }
      else
      {
        string msg = string.Format("Cannot find filename: {0}.", filename);
        SCAssert.Assert(false, msg);
      }
      return templDB;
    }
    /// <summary>
    /// The template path is the temp folder combined with the name plus ".dwg"; a GUID string g
    /// gives Path.GetTempPath() joined with g + ".dwg". Saving, restoring and cleanup all build the
    /// path this way, so they agree on the location.
    /// </summary>
    private static string GetUserConnectionTemplateFileName(string name)
    {
      string filename = string.Empty;
      name += ".dwg";
      filename = Path.Combine(Path.GetTempPath(), name);
      return filename;
    }
    /// <summary>
    /// Fills connInput._beams and connInput._beamEnds in parallel, one entry per input in order. It
    /// stops with false at the first id that does not open as a Beam and leaves the lists filled up
    /// to that point. Each end is chosen by projecting the origin, converted with ScaleToMM, onto
    /// the beam's system line. That projection is then measured against the start and end points.
    /// </summary>
    private static bool FilterDrivers(List<ObjectId> driversIds, Point3d rvtSCHOrigin, out CustomConnectionInput connInput)
    {
      bool res = true;
      connInput = new CustomConnectionInput();
      foreach (ObjectId id in driversIds)
      {
        Beam inputBeam1 = DatabaseManager.Open(id) as Beam;
        if (inputBeam1 != (Beam)null)
        {
          connInput._beams.Add(id);
          Beam.eEnd usedEnd = Beam.eEnd.kStart;
          // A null origin leaves every end as kStart.
          if (rvtSCHOrigin != null)
          {
            Point3d schPnt = rvtSCHOrigin.ScaleToMM();
            Point3d pntStart = inputBeam1.GetPointAtStart();
            Point3d pntEnd = inputBeam1.GetPointAtEnd();
            Point3d pntAtSystemLine = inputBeam1.GetClosestPointToSystemline(schPnt);

            double distStart = pntStart.DistanceTo(pntAtSystemLine);
            double distEnd = pntEnd.DistanceTo(pntAtSystemLine);
            // Equal distances within 0.0001 give kUnknown. For example, a beam from 0 to 5000 with
            // the projection at 100 gives distStart 100 and distEnd 4900, so kStart.
            if (HelperMethods.ISEQUAL(distStart, distEnd, 0.0001))
            {
              usedEnd = Beam.eEnd.kUnknown;
            }
            else
            {
              if (distStart < distEnd)
              {
                usedEnd = Beam.eEnd.kStart;
              }
              else
              {
                usedEnd = Beam.eEnd.kEnd;
              }
            }
          }

          connInput._beamEnds.Add(usedEnd);
        }
        else
        {
          res = false;
          break;
        }
      }

      return res;
    }
    /// <summary>
    /// Maps Revit GUIDs through the link's external handles to object ids in att.Db and keeps input
    /// order. GUIDs without a handle are skipped, so the result can be shorter. att and its link
    /// are not null-checked here.
    /// </summary>
    private static List<ObjectId> GetASObjectIdsFromRevitIds(ICollection<Guid> jointInputObjectsIds,
      SteelAttDocument att)
    {
      List<ObjectId> res = new List<ObjectId>();
      RvtExtLink elLink = att.RevitLink;

      foreach (Guid id in jointInputObjectsIds)
      {
        string placHandle = elLink.GetExtHandle(id);
        //some elements like workplane refplane do not have handles
        if (!string.IsNullOrWhiteSpace(placHandle))
        {
          ObjectId objId = att.Db.getObjectIdFromHandle(placHandle);
          res.Add(objId);
        }
      }
      return res;
    }
    /// <summary>
    /// Returns an empty list when att or its Revit link is null. For each non-null reference, the
    /// fabrication unique id is used for the handle lookup when it is not empty; otherwise the
    /// element id is used. Order is kept, and references without a handle are dropped, so result
    /// positions need not match input positions.
    /// </summary>
    public static ICollection<ObjectId> GetASObjectIdsFromMemberInfos(IList<Reference> members, SteelAttDocument att)
    {
      System.Collections.Generic.List<ObjectId> res = new System.Collections.Generic.List<ObjectId>();

      if (att == null || att.RevitLink == null)
      {
        return res;
      }

      RvtExtLink rvtElLink = att.RevitLink;
      foreach (Reference inputRef in members)
      {
        if (inputRef != null)
        {
          string revitElHandle = "";

          Guid elGuid = SteelElementProperties.GetFabricationUniqueID(att.RvtDoc, inputRef);
          if (elGuid == Guid.Empty)
          {
            revitElHandle = rvtElLink.GetExtHandle(inputRef.ElementId);
          }
          else
          {
            revitElHandle = rvtElLink.GetExtHandle(elGuid);
          }

          if (!string.IsNullOrWhiteSpace(revitElHandle))
          {
            ObjectId objId = att.Db.getObjectIdFromHandle(revitElHandle);
            res.Add(objId);
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Converts the Advance Steel id to an AutoCAD id, looks it up in the wblock mapping and
    /// returns the clone's id. Objects that were not cloned give ObjectId.kNull.
    /// </summary>
    private static ObjectId GetMappedId(ObjectId filerId, Autodesk.AutoCAD.DatabaseServices.IdMapping mapping)
    {
      ObjectId res = ObjectId.kNull;
      Autodesk.AutoCAD.DatabaseServices.ObjectId oid = new Autodesk.AutoCAD.DatabaseServices.ObjectId(filerId.AsOldId());
      if (mapping.Contains(oid))
      {
        res = new ObjectId(mapping[oid].Value.OldIdPtr);
      }
      return res;
    }
    /// <summary>
    /// Collects the AutoCAD representation id of each Advance Steel object. Objects that cannot be
    /// opened, or that have no representation, are skipped, so the collection can be smaller than
    /// the input.
    /// </summary>
    private static Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection GetAcadReprIds(ICollection<ObjectId> filerIds)
    {
      Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection res = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
      foreach (ObjectId asId in filerIds)
      {
        FilerObject fObj = FilerObject.GetFilerObject(asId);
        SCAssert.Assert(fObj != (FilerObject)null, "Cannot open the AS filer object !");
        if (fObj != (FilerObject)null)
        {
          ObjectId reprId = DatabaseManager.GetReprId(fObj);
          if (!reprId.IsNull())
          {
            Autodesk.AutoCAD.DatabaseServices.ObjectId ovId = new Autodesk.AutoCAD.DatabaseServices.ObjectId(reprId.AsOldId());
            res.Add(ovId);
          }
        }
      }
      return res;
    }
    /// <summary>
    /// templInfo is always non-null afterwards; on invalid input it carries neither GUID, data nor
    /// hash. Each call assigns a new GUID, saves the database to the temp file named by it, and
    /// reads the file's bytes and hash back into templInfo. A failed SaveAs is only asserted, and
    /// the read is still attempted.
    /// </summary>
    private static void GetTemplateConnectionBinaryData(OpenDatabase templOpenDb, SteelAttDocument eat,
      StructuralConnectionHandlerType rvtSCHType, out CustomTemplateInfo templInfo)
    {
      templInfo = new CustomTemplateInfo();

      if (templOpenDb == null || eat == null || rvtSCHType == null)
      {
        return;
      }

      // The GUID names the file, so each created template gets its own temp file.
      templInfo._uid = Guid.NewGuid();
      string filename = GetUserConnectionTemplateFileName(templInfo._uid.ToString());

      if (!string.IsNullOrEmpty(filename))
      {
        //save template to file
        bool success = templOpenDb.CADDatabase.SaveAs(filename);
        if (!success)
        {
          string msg = string.Format("Cannot save template file {0} !", filename);
          SCAssert.Assert(false, msg);
        }

        //get/set the binary data for revit
        string hash = string.Empty;
        byte[] bytes;
        if (SteelModelUtilities.GetModelDataFromFile(filename, out bytes, out hash))
        {
          templInfo._binaryData = bytes;
          templInfo._hash = hash;
        }
      }
    }
    /// <summary>
    /// Copies the beams in order into input and sets situation: 3 beams give 3, 2 give 2, 1 gives
    /// 0. Zero or more than three beams leave -1 and trigger the assertion.
    /// </summary>
    private static void AnalyzeCustomConnectionInputObjects(CustomConnectionInput ci, out System.Collections.Generic.List<ObjectId> input, out int situation)
    {
      situation = -1;//unknown
      input = new System.Collections.Generic.List<ObjectId>();

      if (ci._beams.Count == 3)
      {
        input.Add(ci._beams[0]);
        input.Add(ci._beams[1]);
        input.Add(ci._beams[2]);
        situation = 3;// three beams
      }
      else if (ci._beams.Count == 2)
      {
        input.Add(ci._beams[0]);
        input.Add(ci._beams[1]);
        situation = 2;// two beams
      }
      else
      if (ci._beams.Count == 1)
      {
        input.Add(ci._beams[0]);
        situation = 0;// one beam
      }

      SCAssert.Assert(situation > -1 && situation < 4, "Invalid custom connection input object situation!");
    }
    /// <summary>
    /// Wblock-clones the objects' representations into a new template database and returns it, or
    /// null for an empty id list. The ci beam and driven ids are then remapped to the cloned ids.
    /// Connection instances other than the drivens are deleted, and the objects listed as removed
    /// are deleted as well. Failures inside the two try blocks are only asserted, so the new
    /// database is returned even when cloning or cleanup failed.
    /// </summary>
    private static OpenDatabase CloneCustomConnectionObjectsToNewDb(List<ObjectId> filerIds, CustomConnectionInput ci,
      out Document templDoc)
    {
      OpenDatabase res = null;
      templDoc = null;
      // The predicate accepts every id, so this is a plain emptiness check.
      if (filerIds.Where(delegate (ObjectId x)
      {
        return (true);
      }).Count() < 1)
        return null;

      //get ObjectIdCollection from ObjectIds
      Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection AcIds = GetAcadReprIds(filerIds);

      System.Collections.IEnumerator enAcIds = AcIds.GetEnumerator();
      enAcIds.MoveNext();
      // The source database is taken from the first representation id, and all ids are cloned from
      // it.
      Autodesk.AutoCAD.DatabaseServices.Database sourceDbase = ((Autodesk.AutoCAD.DatabaseServices.ObjectId)(enAcIds.Current)).Database;

      // The new database becomes current here, which is why the caller restores the previous one.
      if (AcIds.Count > 0)
      {
        //create a new database we can wblock the currently selected objects to
        CreateNewUserConnectionTemplateDb(out res, out templDoc);
        if (res != null && templDoc != null)
        {
          //Clone the objects over 
          //note : we need a valid transaction since wblock sometimes triggers style upgrades which
          //e.g. regen throws exceptions like : Steel.Arx"). eInvalidContext: Unknown error "(0x054D000F)
          Autodesk.AutoCAD.DatabaseServices.IdMapping idMap = null;

          try
          {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trx =
              Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
              Autodesk.AutoCAD.DatabaseServices.BlockTable bt =
                trx.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.BlockTableId,
                              Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
              Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr =
                trx.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace],
                              Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

              idMap = new Autodesk.AutoCAD.DatabaseServices.IdMapping();
              // The destination is model space of the host's working database. Replace means
              // records of the same name already in the destination are overwritten by the source
              // ones.
              sourceDbase.WblockCloneObjects(AcIds, btr.ObjectId, idMap,
                Autodesk.AutoCAD.DatabaseServices.DuplicateRecordCloning.Replace, false);

              trx.Commit();
            }
          }
          catch (System.Exception ex)
          {
            SCAssert.Assert(false, ex);
          }

          SCAssert.Assert(null != idMap , "Failed to create mapping when copying objects between databases.");

          //update the new template doc with new objects from mapping
          try
          {
            using (DocumentAccess templatedDocDa = new DocumentAccess(templDoc, false))
            {
              // Beam ids are rewritten in place; a beam that was not cloned becomes kNull.
              for (int i = 0; i < ci._beams.Count; i++)
              {
                ci._beams[i] = GetMappedId(ci._beams[i], idMap);
              }

              ci._drivens = ci._drivens.Select(x => GetMappedId(x, idMap)).ToList();

              //remove any other previous user defined connection
              AdClassTypeFilter schFilter = new AdClassTypeFilter();
              schFilter.AppendAcceptedClass(FilerObject.eObjectType.kStructConnectionCustomObject);


              ObjectId[] modelIds;
              DatabaseManager.GetModelObjectIds(out modelIds, schFilter);
              // Connection custom objects that are among the drivens are kept. Any other
              // user-defined connection instance that came along with the clone is deleted from
              // the template.
              foreach (ObjectId modIdObj in modelIds)
              {
                if (!ci._drivens.Contains(modIdObj))
                {
                  FilerObject mObj = DatabaseManager.Open(modIdObj);
                  if (mObj != null)
                  {
                    if (mObj is UserDefinedConnectionInstance)
                    {
                      UserDefinedConnectionInstance currentUDT = mObj as UserDefinedConnectionInstance;
                      // Deleting with this flag off keeps the instance's driven objects in the
                      // template database. The flag is then set back after the delete.
                      currentUDT.ShouldDeleteDrivenWhenDeleteJoint = false;
                      currentUDT.DelFromDb();
                      currentUDT.ShouldDeleteDrivenWhenDeleteJoint = true;
                    }
                  }
                  else
                  {
                    SCAssert.Assert(mObj != (FilerObject)null, "Cannot open filer object !");
                  }
                }
              }

              //remove no longer tracked objects
              List<ObjectId> currRemovedObjList = ci._removedObjs.Select(x => GetMappedId(x, idMap)).ToList();
              foreach (ObjectId r_oId in currRemovedObjList)
              {
                FilerObject asRObj = DatabaseManager.Open(r_oId);
                if (asRObj != null)
                {
                  asRObj.DelFromDb();
                }
              }
              templatedDocDa.Commit();
            }
          }
          catch (System.Exception ex)
          {
            SCAssert.Assert(false, ex);
          }
        }
      }
      return res;
    }

    /// <summary>
    /// Removes the GUID from the attachment document's template set, tears down any open database
    /// for the GUID's temp file, and deletes that file. The file is deleted only when an open
    /// database was found; otherwise it stays on disk.
    /// </summary>
    internal static void cleanupDbAndFile(SteelAttDocument att, Guid templUniqueId)
    {
      att.CustomConnectionTemplateUids.Remove(templUniqueId);
      string oldFile = GetUserConnectionTemplateFileName(templUniqueId.ToString());
      //release DB and template
      Document templDoc;
      OpenDatabase templOpenDb = FindTemplateOpenDb(oldFile, out templDoc);
      if (templOpenDb != null)
      {
        templOpenDb.CADDatabase.CloseInput(true);
        DocumentManager.DestroyDatabase(templOpenDb.CADDatabase);
        templOpenDb.CADDatabase.ReleaseDatabase();
        templOpenDb = null;
        if (File.Exists(oldFile))
        {
          try
          {
            File.Delete(oldFile);
          }
          catch (Exception ex)
          {
            SCAssert.Assert(false, "Cannot delete old template file!", ex);
          }
        }
      }
    }
    /// <summary>
    /// Returns true when doc, att or rvtConn is null. It returns false when the handler has an
    /// external id but no Advance Steel object. Otherwise it maps the components, inputs and
    /// removed references and visits each component with a CustomTemplateCreationVisitor, and the
    /// result is the visitor's HasValidDependecies. A handler without an external id is checked
    /// with a null joint id.
    /// </summary>
    internal static bool CheckComponentsForExternalDependencies(RvtDocument doc, SteelAttDocument att,
      StructuralConnectionHandler rvtConn, IList<Reference> inputObjs,
      IList<Reference> components, IList<Reference> removedIds)
    {
      bool res = true;

      if (doc != null && att != null && rvtConn != null)
      {
        using (FabricationOnlyTransaction tr = new FabricationOnlyTransaction(doc, true, true, true))
        {
          // check if the joint has an AdvanceSteel equivalent
          ExtObjectId scExtOID = rvtConn.GetExtObjectId(doc);
          ObjectId asId = ObjectId.kNull;
          if (scExtOID != null)
          {
            FilerObject opened_asEl = SteelModelManager.Instance.GetASObject(doc, scExtOID) as FilerObject;
            if (null != opened_asEl)
            {
              asId = opened_asEl.GetObjectId();
            }
            else
            {
              // With no Advance Steel object the visit is skipped, and the transaction is disposed
              // without a commit.
              res = false;
            }
          }

          if (res)
          {
            List<ObjectId> fullAsMembers = GetASObjectIdsFromMemberInfos(components, att).ToList();
            List<ObjectId> jointInters = GetASObjectIdsFromMemberInfos(inputObjs, att).ToList();
            List<ObjectId> deletedMembers = GetASObjectIdsFromMemberInfos(removedIds, att).ToList();

            // if there is an AD Joint, we will check it for references to the objects from fullAsMembers (members)
            CustomTemplateCreationVisitor cVis = new CustomTemplateCreationVisitor(asId,
              jointInters, fullAsMembers, deletedMembers);

            // Components whose object cannot be opened are not visited, so they do not affect the
            // result.
            foreach (var id in fullAsMembers)
            {
              FilerObject member = DatabaseManager.Open(id);
              if (member != null)
              {
                member.Accept(cVis);
              }
            }
            res = cVis.HasValidDependecies;
            tr.Commit();
          }
        }
      }
      return res;
    }
  }
}
