/*
 * Declares a plain value type that holds two boolean options for a content tool.
 */
namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    using System.Windows;
    using ExternalDataMgrUI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.Addin.ElectricalConductorCableUI.Model;
    using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;

    /// <summary>
    /// Both flags start false, because the value is a struct and the fields are never set by
    /// default.
    /// </summary>
    internal struct ContentToolOptions
    {
        public bool hasDuplicateTool;
        public bool disableDeleteTool;
    }
}
