// Stand-in for the maker's desktop analytics SDK: one analytics record, its scope and type, and its facets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ADPDesktopSDK.Facets
{
    /// <summary>
    /// Holds an analytics record's scope and type flags, a duration and a list of facets:
    /// Facet&lt;T&gt; returns the first facet of type T or adds a new one, and ToString lists
    /// scope, type, a nonzero duration, then the facets in order of first request.
    /// </summary>
    public class Core
    {
        [Flags]
        public enum ScopeEnum : long
        {
            None = 0,
            RevitActionStop = 1 << 0,
            DesktopApplications = 1 << 1,
            VisualizationDesktop = 1 << 2,
            CollaborationDesktop = 1 << 3,
            AdvancedDesktopAnalytics = 1 << 4,
            Autodesk = 1 << 5,
            Product = 1 << 6,
            InstrumentedComponent = 1 << 7,
            Overridden = 1 << 8,
            Plugin = 1 << 9,
            Device = 1 << 10,
            Time = 1 << 11,
            Component = 1 << 12,
            apsWebBrowser = 1 << 13,
            Normal = 1 << 14,
            Session = 1 << 15,
            scope_rac = 1 << 20,
            AdpScopeAspects = 1 << 16,
            Generic = 1 << 17,
            User = 1 << 18,
            Model = 1 << 19,
            ScopeDocument = 1 << 21,
            ScopeFeatureTool = 1 << 22,
            ScopeFramework = 1 << 23,
        }

        [Flags]
        public enum TypeEnum : long
        {
            None = 0,
            AdvancedAnalytics = 1 << 0,
            RvtLCasUI = 1 << 1,
            Technical = 1 << 2,
            Product = 1 << 3,
            Waypoint = 1 << 4,
            Perfomance = 1 << 5,
            aptInteraction = 1 << 6,
            Component = 1 << 7,
            type_event = 1 << 20,
            AdpTypeUsage = 1 << 8,
            Telemetry = 1 << 9,
            TypeFramework = 1 << 10,
        }

        private readonly List<Facet> m_facets = new List<Facet>();

        public Core()
        {
        }

        public Core(object session)
        {
        }

        public ScopeEnum Scope { get; set; }
        public TypeEnum Type { get; set; }

        /// <summary>How long the recorded action took, in milliseconds (0: not timed).</summary>
        public long Duration { get; set; }

        /// <summary>The record's facet of the type, made on first use.</summary>
        public T Facet<T>() where T : Facet, new()
        {
            var facet = m_facets.OfType<T>().FirstOrDefault();
            if (facet == null)
            {
                facet = new T();
                m_facets.Add(facet);
            }
            return facet;
        }

        public override string ToString() => $"scope={Scope};type={Type}" + (Duration != 0 ? $";duration={Duration}" : string.Empty) + string.Concat(m_facets.Select(facet => ";" + facet));
    }
}
