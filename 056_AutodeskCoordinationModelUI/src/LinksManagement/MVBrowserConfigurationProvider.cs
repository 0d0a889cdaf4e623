using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using Autodesk.Revit.WebUI;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   /// <summary>
   /// MVBrowser's configuration provider.
   /// </summary>
   class MVBrowserConfigurationProvider : RevitWebUIConfigurationProvider
      {
      public MVBrowserConfigurationProvider()
         {

         }

      /// <summary>
      /// With no network, the page shown is a local alert page, not the online browser.
      /// </summary>
      public override string GetBaseUri()
         {
         string Uri = string.Empty;
         if (NetworkInterface.GetIsNetworkAvailable())
            {
            Uri = base.GetBaseUri();

            string strURL;
            // A configured path or URL overrides the default base URI.
            if (ConfigurationHelper.TryGetUrlOrFullPath("CloudCoordinationModelPagePath", out strURL))
               {
               Uri = strURL;
               }
            }
         else
            {
            // We are local to the Revit dll category, so go up one and then into the model browser
            string filepathFromUri = System.Uri.UnescapeDataString((new UriBuilder(Assembly.GetExecutingAssembly().Location)).Path);
            string dllPath = Path.GetDirectoryName(filepathFromUri);
            // The alert page is found by going up one folder from the assembly's folder and then
            // into ModelBrowser\resource.
            Uri = Path.Combine(dllPath, @"..\ModelBrowser\resource\localalert.html");
            }

         return Uri;
         }
      }

   /// <summary>
   /// MVBrowser component.
   /// </summary>
   class MVBrowserWebComponent : WebUIComponentBase
      {
      bool UseBetaVersion { get; set; }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="config">Reference to IWebUIConfigurationProvider instance.</param>
      public MVBrowserWebComponent(IWebUIConfigurationProvider config, bool bUseBetaVersion = false) : base(config)
         {
         UseBetaVersion = bUseBetaVersion;
         }

      /// <summary>
      /// Property for component version, which identifies where to find data of
      /// current component.
      /// </summary>
      public override string Version
         {
         get
            {
            // The version selects which published copy of the page is loaded.
            if (UseBetaVersion)
               {
               return "v1-beta";
               }

            return "v1";
            }
         }

      /// <summary>
      /// Property for component name, which identifies where to find data of 
      /// current component.
      /// </summary>
      public override string Name
         {
         get { return "mvbrowser"; }
         }

      /// <summary>
      /// Property for this component's start page, which is used to generate 
      /// final URL of Start Page of this component.
      /// </summary>
      public override string StartPage
         {
         get { return "mvbrowser.html"; }
         }
      }
   }
