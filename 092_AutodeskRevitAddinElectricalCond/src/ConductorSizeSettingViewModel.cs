/*
 * Declares two enums: SettingsType names the settings tables a request can target, and
 * ConductorPropertyType picks which conductor property kind the lookups in Utils work on.
 */
namespace Autodesk.Revit.Addin.ElectricalConductorCableUI
{
    using System.Windows;
    using ExternalDataMgrUI;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.ExtensibleStorage;
    using Autodesk.Revit.DB.Electrical;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.Addin.ElectricalConductorCableUI.Model;
    using Autodesk.Revit.Addin.ElectricalConductorCableUI.Properties;
    using Autodesk.Revit.UI;
    using Newtonsoft.Json;
    /// <summary>
    /// Available table names for incoming requests.
    /// </summary>
    public enum SettingsType
    {
        ConductorSize,
        CableSize,
        CableType,
        ConductorMaterial,
        InsulationMaterial,
        TemperatureRating,
    }

    /// <summary>
    /// Utils switches on this to pick a material, temperature rating or insulation lookup; Invalid
    /// matches no case, so those switches throw ArgumentOutOfRangeException for it.
    /// </summary>
    internal enum ConductorPropertyType
    {
        Invalid,
        TemperatureRating,
        InsulationMaterial,
        Material
    }
}
