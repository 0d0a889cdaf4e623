/*
 * Handles Revit's modify-connection-ranges service request. It resolves the request's connection
 * GUID to a StructuralConnectionHandler in the same way as the parameters server, using the main
 * element's GUID when a steel subelement has no direct Revit match. It then copies the document
 * units into the current steel database and shows the ranges-of-applicability UI for that
 * connection. Unlike the parameters server, it keeps no handler between calls and always uses one
 * handler, passing the window handle on even when it is zero.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using Autodesk.Revit.UI;

#endregion // Namespaces

namespace Autodesk.SteelConnectionsUI
{
   /// <summary>
   /// IModifyConnectionRangesServer interface implementation
   /// </summary>
   class ModifyConnectionRangesServer : IModifyConnectionRangesServer
   {
      #region Method of IModifyConnectionRangesServer

      /// <summary>
      /// Returns true on every path, including an unresolved id, an element that is not a
      /// connection handler, and a caught exception.
      /// </summary>
      public bool ModifyConnectionRanges(ModifyConnectionRangesServiceData data)
      {
         try
         {
            SteelDwgServices sd = SteelDwgServices.Instance;

            Document doc = data.Document;
            Guid connectionGuid = data.ConnectionUid;

            // Stays invalid when no attachments exist, so the element check below fails and no UI
            // is shown.
            ElementId id = ElementId.InvalidElementId;
            var attDoc = SteelModelManager.Instance.GetAttachments(doc);
            if (attDoc != null)
            {
               var link = attDoc.RevitLink;
               id = link.GetRevitId(connectionGuid);

               // Without a direct match, the external handle leads to the steel object; its main
               // element's GUID is mapped instead only if it is a subelement.
               if (id == ElementId.InvalidElementId)
               {
                  string extHandle = link.GetExtHandle(connectionGuid);

                  if (!string.IsNullOrWhiteSpace(extHandle))
                  {
                     using (FabricationTransaction t = new FabricationTransaction(doc, doRollback: true, okMessage: "get AS element info"))
                     {
                        var filerObj = Autodesk.AdvanceSteel.CADAccess.FilerObject.GetFilerObjectByHandle(extHandle);

                        Guid outMainGuid = Guid.Empty;
                        var isSubelement = SteelModelUtilities.IsSubelement(filerObj, out outMainGuid);
                        if (isSubelement)
                        {
                           id = link.GetRevitId(outMainGuid);
                        }

                        t.Commit();
                     }
                  }
               }
            }
            var elem = doc.GetElement(id);
            // Only connection handlers get a ranges UI; any other element ends the call quietly.
            if (elem != null && elem is StructuralConnectionHandler)
            {
               StructuralConnectionHandler sch = SteelModelUtilities.To<StructuralConnectionHandler>(elem);

               // The steel database takes on the Revit document's unit set; a missing unit set,
               // document or database skips this step.
               var units = UnitsTransform.GetUnitsSet(doc);

               if (units != null)
               {
                  AdvanceSteel.DocumentManagement.Document currentDocument = AdvanceSteel.DocumentManagement.DocumentManager.GetCurrentDocument();
                  if (currentDocument != null)
                  {
                     using (AdvanceSteel.DocumentManagement.OpenDatabase currentDatabase = currentDocument.CurrentDatabase)
                     {
                        if (currentDatabase != null)
                        {
                           currentDatabase.Units = units;
                        }
                     }
                  }
               }

               // Passed as is, with no zero check, unlike the parameters server, which switches to
               // a modeless dialog on a zero handle.
               IntPtr hwnd = data.GetWindowHandle();
               RangesOfApplicabiltyUIHandler RangesUIHandler = new RangesOfApplicabiltyUIHandler(doc, connectionGuid, sch, hwnd);
               RangesUIHandler.ShowUI();
            }
         }
         catch (Exception)
         {
         }


         return true;
      }

      #endregion // Method of IModifyConnectionRangesServer

      #region Method of IExternalService

      /// <summary>
      /// Provide a description of the external service server.
      /// </summary>
      public string GetDescription()
      {
         return "ModifyConnectionRangesServer";
      }
      public string GetName()
      {
         return "ModifyConnectionRangesServer";
      }

      public Guid GetServerId()
      {
         // Fixed identifier for this server, separate from the parameters server's GUID.
         return _serverGuid;
      }

      public ExternalServiceId GetServiceId()
      {
         // Ties this server to the built-in modify-connection-ranges service.
         return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ModifyConnectionRangesService;
      }

      public string GetVendorId()
      {
         return "JALRANIX";
      }

      #endregion // Method of IExternalService

      #region Member data

      Guid _serverGuid = new Guid("F04D2D31-5D7D-4EC0-8A2B-C52FBD6D83C5");

      #endregion // Member data
   }
}
