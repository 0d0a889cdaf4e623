/*
 * Revit command that saves an image of the viewer panel's web browser. It proposes the default
 * export name with "-LMV.png" appended, or a fixed name when that base is empty.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;

using System.Windows.Forms;
using PnIDModeler;

namespace RevitModelingHost
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    [JournalingAttribute(JournalingMode.UsingCommandData)]
    public class ExportLMVImage : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string defaultImageFileName = ExportUtil.GetDefaultExportFileName();
            if (string.IsNullOrEmpty(defaultImageFileName))
            {
                defaultImageFileName = "PnIdModeler-LMV.png";
            }
            else
            {
                // A base of "P1-D2" becomes "P1-D2-LMV.png".
                defaultImageFileName = defaultImageFileName + "-LMV.png";
            }
            // ExportUIImage does nothing when WebBrowser is null, so no check is needed here.
            ExportUtil.ExportUIImage(ESW_ViewerPanel.WebBrowser, defaultImageFileName);
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
