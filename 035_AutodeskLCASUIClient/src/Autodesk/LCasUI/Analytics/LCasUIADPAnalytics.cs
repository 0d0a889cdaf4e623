/*
 * Sends usage analytics for the add-in through the Revit application. One lazily created instance
 * holds the ControlledApplication passed to SetApplication. Each CollectADPData call builds an ADP
 * Core record with one waypoint component and its attributes, then hands it to that application.
 * Until SetApplication has received a non-null application, CollectADPData returns without sending
 * anything.
 */
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using JsonValue = Autodesk.ADPDesktopSDK.JsonValue;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.LCasUI.Analytics
{
    internal class LCasUIADPAnalytics
    {
        private const string _LightboxComponent = "Rvt.LCasUI";
        private static LCasUIADPAnalytics _instance;
        private AddInId _rvtAddinId;
        private ControlledApplication _app;

        private LCasUIADPAnalytics()
        {
            _rvtAddinId = new AddInId(new System.Guid("07EE3F7D-C408-4933-A235-5C49D1A9736C"));
        }

        /// <summary>
        /// Created on first access and returned unchanged afterwards, so every caller shares the
        /// application stored by SetApplication.
        /// </summary>
        public static LCasUIADPAnalytics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LCasUIADPAnalytics();
                }
                return _instance;
            }
        }

        public void SetApplication(ControlledApplication app)
        {
            _app = app;
        }

        public void CollectADPData(string waypointName, Dictionary<string, string> attributes, bool sendAddInInfo = false)
        {
            if (_app == null) return;

            try
            {
                var core = new Core(null);
                core.Scope = Core.ScopeEnum.RevitActionStop | Core.ScopeEnum.DesktopApplications | Core.ScopeEnum.VisualizationDesktop | Core.ScopeEnum.CollaborationDesktop | Core.ScopeEnum.AdvancedDesktopAnalytics;
                core.Type = Core.TypeEnum.AdvancedAnalytics | Core.TypeEnum.RvtLCasUI;

                var component = core.Facet<Component>();
                // For example, waypoint "Open" gives the component name "Rvt.LCasUI.Open".
                component.ComponentName = _LightboxComponent + "." + waypointName;
                component.ComponentType = "waypoint";

                foreach (var kv in attributes)
                {
                    // Keys get the "Rvt.Attr." prefix unless they already have it: "Count" becomes
                    // "Rvt.Attr.Count", and "Rvt.Attr.Count" is kept as it is, so callers may pass
                    // either form.
                    var key = "";
                    if (kv.Key.StartsWith("Rvt.Attr."))
                    {
                        key = kv.Key;
                    }
                    else
                    {
                        key = "Rvt.Attr." + kv.Key;
                    }
                    component.SetComponentAttribute(key, kv.Value);
                }

                // The overload that carries the add-in id is used only when sendAddInInfo is true.
                if (sendAddInInfo)
                {
                    _app.SendAdpData(_rvtAddinId, core);
                }
                else
                {
                    _app.SendAdpData(core);
                }
            }
            catch (System.Exception ex)
            {
                // A null attributes dictionary, or any failure while building or sending, ends
                // here and is only written to the journal, so analytics failures do not reach the
                // caller.
                _app.WriteJournalComment(string.Format("Collect ADP analytical data failed: {0}", ex.Message), true);
            }
        }
    }
}
