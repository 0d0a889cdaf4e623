/*
 * Revit command that saves a picture of the dockable main page. It takes the base name from
 * ExportUtil.GetDefaultExportFileName and uses a fixed name when that base is empty. It then
 * passes the page to ExportUtil.ExportUIImage, which renders it and asks the user where to save
 * it.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;

using System.Windows.Forms;
using PnIDModeler;
using PnIDModeler.Views;

namespace RevitModelingHost
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.UsingCommandData)]
    public class ExportDockableMainPageImage : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            ESWMainPage mainPage = PnIDInterop.DockableMainWindow.DockableMainPage;
            if (mainPage != null)
            {
                string defaultImageFileName = ExportUtil.GetDefaultExportFileName();
                if (string.IsNullOrEmpty(defaultImageFileName))
                {
                    defaultImageFileName = "PnIdModelerDockablePaneUI.png";
                }
                else
                {
                    // A non-empty base such as "P1-D2" becomes "P1-D2.png", the name the save
                    // dialog proposes.
                    defaultImageFileName = defaultImageFileName + ".png";
                }
                ExportUtil.ExportUIImage(mainPage, defaultImageFileName);
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
