using Autodesk.Revit.Addin.ViewSheetSetUI.Controller;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;
using Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using System.Windows.Controls;
using WF = System.Windows.Forms;
using WPF = System.Windows.Controls;
using Window = System.Windows.Window;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.ViewModel
{
    /// <summary>
    /// Set the type of printable view to show
    /// </summary>
    internal enum ViewFilterType
    {
        /// <summary>
        /// Show2DViews is the first member, so it has the value 0 and is the default of a new
        /// ViewFilterType.
        /// </summary>
        Show2DViews,// Views with spatial hierarchy structure, e.g. Plan, Elevation
        Show3DViews,// Views with headless structure, e.g. 3D, Camera, Detailing
        ShowAllSheets,// All sheets created in project
        /// <summary>
        /// This shows only the sheets that belong to one chosen sheet collection.
        /// </summary>
        ShowCollectionSheets// All sheets that belong to certain collection
    }
}

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Dialog
{
    /// <summary>
    /// Schema and SheetNumber are automatic orders, and Manual keeps the order the user arranges by
    /// hand.
    /// </summary>
    public enum OrderByMode
    {
        Schema,
        SheetNumber,
        Manual
    }
}
