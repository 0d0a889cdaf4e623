using System.Net.NetworkInformation;
using System.Windows.Threading;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using WPFUI = Autodesk.Windows;

namespace Autodesk.CoordinationModelUI.LinksManagement
   {
   }
