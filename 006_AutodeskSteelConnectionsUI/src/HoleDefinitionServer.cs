#region Namespaces

using System;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.Structure;
using Autodesk.SteelConnectionsDB;
using Autodesk.SteelConnectionsUI.GUI;

#endregion // Namespaces

namespace Autodesk.SteelConnectionsUI
{
   /// <summary>
   /// IHoleDefinitionServer implementation: finds the bolt pattern the host names and shows its
   /// holes, one part a row, in the hole definition dialog.
   /// </summary>
   class HoleDefinitionServer : IHoleDefinitionServer
   {
      #region Method of IHoleDefinitionServer

      /// <summary>
      /// The dialog edits the bolt pattern inside one transaction of the steel model, committed when
      /// the dialog closes. False when the document has no steel model or the object is no bolt
      /// pattern.
      /// </summary>
      public bool EditHoleDefinition(HoleDefinitionServiceData data)
      {
         Document doc = data.Document;
         var attDoc = SteelModelManager.Instance.GetAttachments(doc);
         if (attDoc == null)
            return false;

         string extHandle = attDoc.RevitLink.GetExtHandle(data.BoltPatternUid);
         if (string.IsNullOrWhiteSpace(extHandle))
            return false;

         using (FabricationTransaction t = new FabricationTransaction(doc, doRollback: false, okMessage: "Hole definition"))
         {
            if (!(FilerObject.GetFilerObjectByHandle(extHandle) is BoltPattern bolt))
               return false;

            var uiData = new HoleDefinitionDataUI(doc, UnitsTransform.GetUnitsSet(doc), bolt, doc.Application.Language);
            new HoleDefinitionDialog(uiData).ShowDialog();
            t.Commit();
         }
         return true;
      }

      #endregion // Method of IHoleDefinitionServer

      #region Method of IExternalService

      public string GetDescription()
      {
         return "HoleDefinitionServer";
      }

      public string GetName()
      {
         return "HoleDefinitionServer";
      }

      public Guid GetServerId()
      {
         return _serverGuid;
      }

      public ExternalServiceId GetServiceId()
      {
         return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.HoleDefinitionService;
      }

      public string GetVendorId()
      {
         return "JALRANIX";
      }

      #endregion // Method of IExternalService

      #region Member data

      Guid _serverGuid = new Guid("6B0E2A1C-3F4D-4E5A-9B7C-1D2E3F405162");

      #endregion // Member data
   }
}
