/*
 * Handles Revit's modify-connection-parameters service request by turning the request's connection
 * GUID into a Revit StructuralConnectionHandler. If that GUID has no direct Revit match, it uses
 * the main element of the steel subelement instead. It then copies the Revit document's unit set
 * into the current steel database and shows the connection pages. The pages open modally, parented
 * to the host window, when a window handle is supplied, and modelessly otherwise. One modeless
 * handler is kept between calls and force-closed at the start of the next request, so this server
 * keeps at most one such dialog alive.
 */
#region Namespaces

using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsDB.Utils;
using System.Runtime.InteropServices;

#endregion // Namespaces

namespace Autodesk.SteelConnectionsUI
{
   /// <summary>
   /// IModifyConnectionParametersServer interface implementation
   /// </summary>
   class ModifyConnectionParametersServer : IModifyConnectionParametersServer
   {
      #region Method of IModifyConnectionParametersServer

      /// <summary>
      /// Modeless handler from the last request made without a window handle; null until such a
      /// request arrives, and reset at the start of each new one.
      /// </summary>
      SteelConnectionPagesHandlerModeless? _scphModeless = null;

      /// <summary>
      /// Returns true on every path: when the element cannot be resolved, when it is not a
      /// connection handler, and when any exception is thrown inside the try block.
      /// </summary>
      public bool ModifyConnectionParameters(ModifyConnectionParametersServiceData data)
      {
         try
         {
            SteelDwgServices sd = SteelDwgServices.Instance;

            // The earlier modeless dialog is closed and dropped before the new element is even
            // looked up, so a failed lookup still leaves no dialog open.
            if (_scphModeless != null)
            {
               _scphModeless.ForceCloseDialog();
               _scphModeless = null;
            }

            Document doc = data.Document;
            Guid connectionGuid = data.ConnectionUid;

            // Stays invalid when the document has no attachments, in which case GetElement below
            // finds nothing to show.
            ElementId id = ElementId.InvalidElementId;
            var attDoc = SteelModelManager.Instance.GetAttachments(doc);
            if (attDoc != null)
            {
               var link = attDoc.RevitLink;
               id = link.GetRevitId(connectionGuid);

               // The GUID has no direct Revit counterpart, so it is mapped through its external
               // handle to a steel object; only if that object is a subelement is its main
               // element's GUID mapped back to a Revit id.
               if (id == ElementId.InvalidElementId)
               {
                  string extHandle = link.GetExtHandle(connectionGuid);

                  if (!string.IsNullOrWhiteSpace(extHandle))
                  {
                     using (FabricationTransaction t = new FabricationTransaction(doc, doRollback: true, okMessage: "get AS element info"))
                     {
                        var filerObj = Autodesk.AdvanceSteel.CADAccess.FilerObject.GetFilerObjectByHandle(extHandle);

                        // Filled by IsSubelement; it is only used when the call reports a
                        // subelement.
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
            // Any element other than a StructuralConnectionHandler ends the call without showing a
            // dialog.
            if (elem != null && elem is StructuralConnectionHandler)
            {
               StructuralConnectionHandler sch = SteelModelUtilities.To<StructuralConnectionHandler>(elem);

               // Gives the steel database the same unit set as the Revit document; each of the
               // three null checks silently skips the assignment.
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

               IntPtr hwnd = data.GetWindowHandle();
               // A nonzero handle means the host supplied a parent window, so the blocking modal
               // handler is used.
               if (hwnd != IntPtr.Zero)
               {
                  SteelConnectionPagesHandlerModal modalHandler = new SteelConnectionPagesHandlerModal(doc, connectionGuid, sch, hwnd);
                  modalHandler.DisplayConnectionPages();
               }
               else
               {
                  // The handler is stored before registration, so a later request will force-close
                  // it even if it was never shown. It is displayed only after RegisterUI returns a
                  // non-empty id, which it keeps together with the manager.
                  _scphModeless = new SteelConnectionPagesHandlerModeless(doc, connectionGuid, sch);
                  if (data.ModelessManager != null)
                  {
                     Guid id1 = data.ModelessManager.RegisterUI(_scphModeless);
                     if (id1 != Guid.Empty)
                     {
                        _scphModeless.ModelessID = id1;
                        _scphModeless.ModelessUIManager = data.ModelessManager;

                        _scphModeless.DisplayConnectionPages();
                     }
                  }
               }
            }
         }
         catch (Exception)
         {
         }

         return true;
      }

      #endregion // Method of IModifyConnectionParametersServer

      #region Method of IExternalService

      /// <summary>
      /// Provide a description of the external service server.
      /// </summary>
      public string GetDescription()
      {
         return "ModifyConnectionParametersServer";
      }

      public string GetName()
      {
         return "ModifyConnectionParametersServer";
      }

      public Guid GetServerId()
      {
         // Fixed GUID identifying this server to Revit's external service framework; it must stay
         // stable across sessions.
         return _serverGuid;
      }

      public ExternalServiceId GetServiceId()
      {
         // Ties this server to the built-in modify-connection-parameters service.
         return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ModifyConnectionParametersService;
      }

      public string GetVendorId()
      {
         return "JALRANIX";
      }

      #endregion // Method of IExternalService

      #region Member data

      Guid _serverGuid = new Guid("D81402F0-E558-4434-89A8-30EC1F52A4D0");

      #endregion // Member data
   }
}
