/*
 * Sends usage analytics for the parameters service through Revit's ADP channel. A single lazily
 * created instance is shared. setApplication, called during EApplication startup, must run first,
 * or collectADPData returns without sending. Each call builds a Core facet whose Component facet
 * carries the waypoint name, copies every attribute pair onto it, and sends it under the add-in
 * id.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ADP = Autodesk.ADPDesktopSDK;

namespace UnifiedParameters
{
    public class ParametersServiceAnalytics
    {
        private const string m_parametersServiceWaypoint = "Rvt.ParametersService";
        private static ParametersServiceAnalytics m_instance;
        private AddInId m_addInId;
        private ControlledApplication m_application;

        private ParametersServiceAnalytics() { }

        public void setApplication(UIControlledApplication application)
        {
            m_addInId = application.ActiveAddInId;
            m_application = application.ControlledApplication;
        }

        public static ParametersServiceAnalytics Instance
        {
            get
            {
                // Created on first access; the private constructor leaves the application and
                // add-in id null until setApplication runs.
                if(m_instance == null)
                {
                    m_instance = new ParametersServiceAnalytics();
                }
                return m_instance;
            }
        }

        public void collectADPData(Dictionary<string, string> attributes)
        {
            if(m_application == null || m_addInId == null)
            {
                return;
            }
            try
            {
                ADP.Facets.Core facet = new ADP.Facets.Core(null);
                facet.Scope = ADP.Facets.Core.ScopeEnum.Autodesk | ADP.Facets.Core.ScopeEnum.Product | ADP.Facets.Core.ScopeEnum.InstrumentedComponent | ADP.Facets.Core.ScopeEnum.Overridden;
                facet.Type = ADP.Facets.Core.TypeEnum.Technical | ADP.Facets.Core.TypeEnum.Product;
                var facetComponent = facet.Facet<ADP.Facets.Component>();
                facetComponent.ComponentName = m_parametersServiceWaypoint;
                facetComponent.ComponentType = "waypoint";
                // Each key and value becomes a component attribute. A null dictionary throws here
                // and is caught below like any other failure.
                foreach (var attribute in attributes)
                {
                    facetComponent.SetComponentAttribute(attribute.Key, attribute.Value);
                }
                // Collect ADP data
                m_application.SendAdpData(m_addInId, facet);
            }
            catch(Exception e)
            {
                // Any exception is written to the Revit journal with its message and is not
                // rethrown, so a failed send does not reach the caller.
                m_application.WriteJournalComment(string.Format("ParametersService: Collect ADP analytical data failed: {0}", e.Message), true);
            }
        }
    }
}
