using System.Collections.Generic;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;

namespace RevisionsOnSheetUI
{
    /// <summary>
    /// Sends the revisions-on-sheet UI's analytics records through the host. Created on first read of
    /// Instance; until an application is set, records are dropped.
    /// </summary>
    public class RevisionsOnSheetUIAnalytics
    {
        private static readonly string s_waypoint = "Rvt.RevisionsOnSheet"; // do not localize

        private static RevisionsOnSheetUIAnalytics s_instance;

        private Application m_application;

        private RevisionsOnSheetUIAnalytics()
        {
        }

        public static RevisionsOnSheetUIAnalytics Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new RevisionsOnSheetUIAnalytics();
                }
                return s_instance;
            }
        }

        public void setApplication(Application application)
        {
            m_application = application;
        }

        /// <summary>Sends one record of the waypoint, each dictionary entry an attribute of its component.</summary>
        public void collectADPData(Dictionary<string, string> attributes)
        {
            if (m_application == null)
            {
                return;
            }

            Core core = new Core(null);
            core.Scope = Core.ScopeEnum.Product;
            core.Type = Core.TypeEnum.Product;
            Component component = core.Facet<Component>();
            component.ComponentName = s_waypoint;
            component.ComponentType = "waypoint";
            foreach (var attribute in attributes)
            {
                component.SetComponentAttribute(attribute.Key, attribute.Value);
            }
            m_application.SendAdpData(core);
        }
    }
}
