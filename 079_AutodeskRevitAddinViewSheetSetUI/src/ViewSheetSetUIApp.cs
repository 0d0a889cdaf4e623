using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.Addin.ViewSheetSetUI
{
   /// <summary>
   /// This class is in charge of starting this 'ViewSheetSetUI' AddIn. This AddIn is a sample demostrating 
   /// how to use IViewSheetSetUIServer to show an advanced external dialog. 
   /// </summary>
   public class ViewSheetSetUIApp : IExternalApplication
   {
      /// <summary>
      /// Implement OnShutdown.
      /// </summary>
      public Result OnShutdown(UIControlledApplication application)
      {
         return Result.Succeeded;
      }

      /// <summary>
      /// Implement OnStartup
      /// </summary>
      public Result OnStartup(UIControlledApplication application)
      {
         // Registration waits for ApplicationInitialized, so the server is added only once the
         // host has finished starting, not while this add-in is still loading.
         application.ControlledApplication.ApplicationInitialized += 
            new EventHandler<Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs>(ApplicationInitialized);

         return Result.Succeeded;
      }

      /// <summary>
      /// When Application Initialized, add our server to the target external service and 
      /// set our server as active server.
      /// </summary>
      void ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
      {
         ExternalService service = ExternalServiceRegistry.GetService(Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ViewSheetSetUIService);
         // If the service is not a single-server service, nothing is registered and this add-in
         // does nothing further.
         SingleServerService singleServerService = service as SingleServerService;
         if (singleServerService != null)
         {
            singleServerService.AddServer(new ViewSheetSetUIServer());
            // The id can be made active only after the server carrying it has been added, so this
            // call must follow AddServer.
            singleServerService.SetActiveServer(ViewSheetSetUIServer.ServerId);
         }
      }
   }

   /// <summary>
   /// This class is an external server, which can shows Xaml type external dialog.
   /// </summary>
   internal class ViewSheetSetUIServer : IViewSheetSetUIServer
   {
      /// <summary>
      /// SetActiveServer and GetServerId both use this id, so it must stay fixed for the service to
      /// find this server.
      /// </summary>
      public static Guid ServerId = new Guid("6F63A027-2EA5-4527-9E07-85BCF1119575");

      /// <summary>
      /// Gets the server description.
      /// </summary>
      public string GetDescription()
      {
         return "External server providing UI managing ViewSheetSet";
      }

      /// <summary>
      /// Gets the external server identifier.
      /// </summary>
      public Guid GetServerId()
      {
         return ServerId;
      }

      /// <summary>
      /// Gets the service identifier.
      /// </summary>
      public ExternalServiceId GetServiceId()
      {
         return Autodesk.Revit.DB.ExternalService.ExternalServices.BuiltInExternalServices.ViewSheetSetUIService;
      }

      /// <summary>
      /// Gets the server name.
      /// </summary>
      public string GetName()
      {
         return "ViewSheetSet UI";
      }

      /// <summary>
      /// Gets the vendor identifier.
      /// </summary>
      public string GetVendorId()
      {
         return "JALRANIX";
      }

      /// <summary>
      /// This method will show modal dialog.
      /// </summary>
      /// <param name="document">The document.</param>
      /// <param name="data">The datas for the dialog.</param>
      /// <returns>Return true if successfully closed, Otherwise false.</returns>
      public bool ShowDialog(Autodesk.Revit.DB.Document document, ViewSheetSetUIData data)
      {
         SelectViewsSheetsDlg form = new SelectViewsSheetsDlg(document, data);
         var result = form.ShowDialog();
         // WPF ShowDialog returns bool?; a null result counts as false, the same as a cancelled
         // dialog.
         return result != null && ( bool )result;
      }
   }
}
