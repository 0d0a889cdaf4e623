/*
 * Sends usage events from the add-in to Revit's ADP channel through one shared instance. Startup
 * code must call setApplication first; after that, collectADPData builds a Core facet holding a
 * waypoint Component with string attributes and passes it to SendAdpData. Calls made before
 * setApplication are dropped without notice. Failures while sending are written to the journal
 * rather than thrown.
 */
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;

namespace Autodesk.SiteUI.ADP
{
    public class ADPDataCollector
    {
        /// <summary>
        /// Waypoint name used by the Boolean perturbation dialog when it reports checkbox clicks.
        /// </summary>
        public static string s_booleanPerturbationWaypoint = @"Rvt.SiteUI.BooleanPerturbation";

        private static ADPDataCollector m_instance = null;

        // These are for collecting analytical data in ADP
        private AddInId m_addInId;

        /// <summary>
        /// Both this field and m_addInId stay null until setApplication runs, and collectADPData
        /// uses that to decide to do nothing.
        /// </summary>
        ControlledApplication m_application;

        private ADPDataCollector()
        {
        }

        public void setApplication(UIControlledApplication application)
        {
            m_addInId = application.ActiveAddInId;
            m_application = application.ControlledApplication;
        }

        public static ADPDataCollector Instance
        {
            get
            {
                // The instance is created lazily on first access. Because the constructor is
                // private, this property is the only way to obtain one.
                if (m_instance == null)
                {
                    m_instance = new ADPDataCollector();
                }
                return m_instance;
            }
        }

        public void collectADPData(string waypoint, Dictionary<string, string> attributes)
        {
            if (m_application == null || m_addInId == null)
            {
                return;
            }

            try
            {
                Autodesk.ADPDesktopSDK.Facets.Core core = new Autodesk.ADPDesktopSDK.Facets.Core();
                core.Scope = Core.ScopeEnum.Plugin | Core.ScopeEnum.Device | Core.ScopeEnum.Time;
                core.Type = Core.TypeEnum.Waypoint | Core.TypeEnum.Perfomance;
                var component = core.Facet<Autodesk.ADPDesktopSDK.Facets.Component>();
                component.ComponentName = waypoint;
                component.ComponentType = @"waypoint";

                // Each dictionary entry becomes one component attribute, so an empty dictionary
                // sends the waypoint with no attributes. A null dictionary throws here, inside the
                // try, and ends up in the journal.
                foreach (var kvp in attributes)
                {
                    component.SetComponentAttribute(kvp.Key, kvp.Value);
                }

                m_application.SendAdpData(m_addInId, core);
            }
            catch (Exception ex)
            {
                m_application.WriteJournalComment(string.Format("Site UI: Collect ADP analytical data failed: {0}", ex.Message), true);
            }

        }
    }
}
