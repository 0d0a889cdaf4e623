/*
 * Sends analytics events about family downloads through Revit's ADP data channel. One lazily
 * created instance holds the add-in id and the controlled application, and setApplication must
 * supply them at startup. Until then, collectADPData returns without sending anything. Each call
 * wraps the given attributes as component attributes of a single waypoint event and writes any
 * failure to the journal instead of throwing.
 */
using System;
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ContentDelivery
{
    public class ContentDeliveryAnalytics
    {
        private const string m_contentDeliveryWaypoint = "Rvt.LoadAutodeskFamily";
        private static ContentDeliveryAnalytics m_instance;
        private AddInId m_addInId;
        private ControlledApplication m_application;

        private ContentDeliveryAnalytics()
        {
        }

        public void setApplication(UIControlledApplication application)
        {
            m_addInId = application.ActiveAddInId;
            m_application = application.ControlledApplication;
        }

        public static ContentDeliveryAnalytics Instance
        {
            get 
            {
                if (m_instance == null)
                {
                    m_instance = new ContentDeliveryAnalytics();
                }
                return m_instance;
            }
        }

        public void collectADPData(Dictionary<String, String> attributes)
        {
            // Both fields are set only by setApplication, which the application calls only when
            // the cloud-load button is found and enabled, so otherwise analytics are skipped.
            if (m_application == null || m_addInId == null)
                return;

            try
            {
                // Each call builds a fresh event record scoped to rac, with a waypoint component
                // named after the load command; each dictionary key becomes one component
                // attribute.
                Core core = new Core(null);
                core.Scope = Core.ScopeEnum.scope_rac;
                core.Type = Core.TypeEnum.type_event;
                Component comp = core.Facet<Component>();
                comp.ComponentName = m_contentDeliveryWaypoint;
                comp.ComponentType = "waypoint";

                foreach (var attribute in attributes)
                {
                    comp.SetComponentAttribute(attribute.Key, attribute.Value);
                }

                m_application.SendAdpData(m_addInId, core);
            }
            catch (Exception e)
            {
                // Any exception from building or sending the record ends up here, so callers never
                // see an analytics failure.
                m_application.WriteJournalComment($"LoadAutodeskFamily: Collect ADP analytical data failed: {e.Message}", true);
            }
        }
    }
}
