using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Macros;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.Revit.Addin.MacroManagerUI.Analytic;

/// <summary>
/// Lazily created process-wide singleton. Events are silently dropped until setApplication has
/// cached the add-in id and application.
/// </summary>
internal class MacroManagerAnalytics
{
    private static readonly Lazy<MacroManagerAnalytics> _instance = new(() => new MacroManagerAnalytics());

    private AddInId? _addInId;
    private ControlledApplication? _application;

    private MacroManagerAnalytics () { }

    internal static MacroManagerAnalytics Instance => _instance.Value;

    /// <summary>
    /// Cache add-in id and ADP supported application
    /// </summary>
    /// <param name="application">instance of UIControlledApplication</param>
    internal void setApplication(UIControlledApplication application)
    {
        // Both values are needed by SendADPEvent, which returns early while either is null.
        _addInId = application.ActiveAddInId;
        _application = application.ControlledApplication;
    }

    /// <summary>
    /// The paths are sent as Rvt.Attr.IDEPath and Rvt.Attr.dotNETSDKPath on the
    /// Rvt.MacroManager.ConfigPath component.
    /// </summary>
    internal void TrackConfigPathEvent(string VSCodePath, string dotNETPath)
    {
        SendADPEvent("ConfigPath", new Dictionary<string, string>
            {
                {"IDEPath", VSCodePath },
                {"dotNETSDKPath", dotNETPath },
            });
    }

    /// <summary>
    /// Sends the module name and its language type as text attributes.
    /// </summary>
    internal void TrackMacroModuleCreated(MacroModule macroModule)
    {
        SendADPEvent("MacroModuleCreated", new Dictionary<string, string>
            {
                {"Name", macroModule.Name},
                {"LanguageType", macroModule.MacroLanguageType.ToString() }
            });
    }

    /// <summary>
    /// Sending ADP Analytic Event.
    /// </summary> 
    /// <param name="eventName">String representing name of the event, names or values will be prefixed with a constant before sent to ADP</param>
    /// <param name="componentAttrs">
    /// This is a KeyValue pair dictionary contain a string Key and Value pairs
    /// Think of this as set of component attributes
    /// The key is the name of the attribute and the value is the value of the attribute
    /// </param>
    private void SendADPEvent(
        string eventName,
        IDictionary<string, string> componentAttrs)
    {
        // in script mode, the SendAdpData value will be null
        if (_application is null || _addInId is null)
        {
            // Without a cached application, nothing is sent and no error is raised.
            return;
        }

        try
        {
            // Example: eventName "ConfigPath" with key "IDEPath" becomes component
            // "Rvt.MacroManager.ConfigPath" with attribute "Rvt.Attr.IDEPath".
            Autodesk.ADPDesktopSDK.Facets.Core coreFacet = new Core();
            // setup this facet to discard nothing normail sessiong and component event
            coreFacet.Scope = Core.ScopeEnum.Normal | Core.ScopeEnum.Session | Core.ScopeEnum.Component;
            // make sure this facet is a component facet
            coreFacet.Type = Core.TypeEnum.Component;
            // set the individual event info in Component facet.
            Component component = coreFacet.Facet<Component>();

            // C1: Add Component info.
            // C1: define your component event name
            component.ComponentName = "Rvt.MacroManager." + eventName;
            // C1: define your type as description in PointsType
            component.ComponentType = "waypoint";

            // C1: add your own attributes as key value pair
            foreach (KeyValuePair<string, string> kvp in componentAttrs)
            {
                // C2: use namespace + type + attribute for your end point attr naming
                component.SetComponentAttribute("Rvt.Attr." + kvp.Key, kvp.Value);
            }

            // Trigger coresponsing ADP event tracking.
            _application.SendAdpData(_addInId, coreFacet);
        }
        catch (Exception ex)
        {
            // Any failure is only written to the journal, so telemetry never throws to the caller.
            _application.WriteJournalComment($"Collect ADP analytical data failed: {ex.Message}", true);
        }
    }
}
