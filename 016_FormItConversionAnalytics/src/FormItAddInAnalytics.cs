/*
 * Keeps one shared analytics object per process that records add-in events and reports each one to
 * two telemetry sinks. Callers get it through Instance and call a setApplication overload at
 * startup, because the ADP send does nothing until an add-in id and application are stored. After
 * that, logEvent and logException both go through TrackEvent. TrackEvent checks the web-services
 * environment and, outside production, posts an HTTP event and then sends an ADP telemetry record.
 * The random client id and the HttpClient are shared by every post.
 */
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace FormItConversionAnalytics
{
    public class FormItAddInAnalytics
    {
        /// <summary>
        /// Each member is sent by its ToString name as the category text, so renaming a member
        /// changes what is reported.
        /// </summary>
        public enum EventCategoryTypes
        {
            ConvertFileCancelled,
            ConvertFileFailed,
            ConvertFileSuccessful,
            ConvertFileException,
            UITracking,
            Abort,
            Warning,
            Appointment
        }

        /// <summary>
        /// Members are reported by name exactly as written, including the lowercase click.
        /// </summary>
        public enum EventActionTypes
        {
            AboutFormItAddIn,
            AXMToRVT,
            SetSiteLocationFailed,
            SetSunSettingsFailed,
            ReloadFamilies,
            RFAToAXM,
            NoSiteLocation,
            Exception,
            AXMToATFXML,
            click,
            Accept
        }

        /// <summary>
        /// A Lazy built from a factory is thread-safe by default, so the private constructor runs
        /// once, on the first read of Instance.
        /// </summary>
        static Lazy<FormItAddInAnalytics> _instance;

        private static readonly HttpClient _httpClient = new HttpClient();

        private AddInId _addInId;
        private ControlledApplication _application;

        /// <summary>
        /// Since the object is a singleton, this id is made once per process and sent as cid, so
        /// all events from one run share it.
        /// </summary>
        private readonly string _globalClientId;

        static FormItAddInAnalytics()
        {
            _instance = new Lazy<FormItAddInAnalytics>(() =>
            {
                return new FormItAddInAnalytics();
            });
        }

        private FormItAddInAnalytics()
        {
            _globalClientId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Both overloads fill the same two fields, and the latest call wins; SendADPEvent needs
        /// both to be non-null.
        /// </summary>
        public void setApplication(UIControlledApplication application)
        {
            _addInId = application.ActiveAddInId;
            _application = application.ControlledApplication;
        }

        public void setApplication(ControlledApplication application)
        {
            _addInId = application.ActiveAddInId;
            _application = application;
        }

        public static FormItAddInAnalytics Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        public void logEvent(EventCategoryTypes eventCategory, EventActionTypes eventAction, string eventLabel = null, string eventValue = null)
        {
            TrackEvent(eventCategory, eventAction, eventLabel, eventValue);
        }

        public void logException(Exception ex)
        {
            // Passing true captures file and line data; GetFileLineNumber returns 0 when no symbol
            // information is available.
            var exceptionStackTrace = new StackTrace(ex, true);
            var firstFrame = exceptionStackTrace.GetFrame(0);
            int line = firstFrame.GetFileLineNumber();
            // For example, a message "Bad file" whose trace has 3 frames gives the label "Bad file
            // :: <frame text> :: Line - 42" and the value "3", a number as the value field needs.
            TrackEvent(EventCategoryTypes.ConvertFileException, EventActionTypes.Exception,
                $"{ex.Message} :: {firstFrame} :: Line - {line}", exceptionStackTrace.FrameCount.ToString());
        }

        void TrackEvent(EventCategoryTypes eventCategory, EventActionTypes eventAction, string eventLabel, string eventValue)
        {
            // Just a defensive check
            bool isProductionEnvironment = true;
            // If the environment lookup throws or returns null, the flag stays true, so nothing is
            // sent.
            try
            {
                var adwsBase = AdWebServicesBase.GetInstance();
                if (adwsBase != null)
                {
                    isProductionEnvironment = adwsBase.Environment == AdWebServicesEnvironment.Production;
                }
            }
            catch (Exception)
            {
                isProductionEnvironment = true;
            }
            // Analytics are not sent in the production environment.
            if (isProductionEnvironment)
                return;

            // The HTTP post is built and started outside any try block, so an exception there
            // reaches the caller and the ADP send does not run.
            SendGAEvent(eventCategory, eventAction, eventLabel, eventValue);
            SendADPEvent(eventCategory, eventAction, eventLabel, eventValue);
        }

        private void SendADPEvent(EventCategoryTypes eventCategory, EventActionTypes eventAction, string eventLabel, string eventValue)
        {
            // Returns silently until a setApplication overload has run.
            if (_application == null || _addInId == null)
                return;

            try
            {
                var core = new Core()
                {
                    Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.Generic | Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.User,
                    Type = Core.TypeEnum.Component | Core.TypeEnum.Telemetry
                };

                var component = core.Facet<Component>();
                // All events share one component name; the category and action attributes set
                // below tell them apart.
                component.ComponentName = "Rvt.FormItConverter.Event";
                component.ComponentType = "waypoint";

                component.SetComponentAttribute("Rvt.Attr.Category", eventCategory.ToString());
                component.SetComponentAttribute("Rvt.Attr.Action", eventAction.ToString());

                // Null and empty labels and values are left out instead of being sent blank.
                if (!string.IsNullOrEmpty(eventLabel))
                {
                    component.SetComponentAttribute("Rvt.Attr.Label", eventLabel);
                }

                if (!string.IsNullOrEmpty(eventValue))
                {
                    component.SetComponentAttribute("Rvt.Attr.Value", eventValue);
                }

                _application.SendAdpData(_addInId, core);
            }
            catch (Exception ex)
            {
                // ADP failures are written to the Revit journal rather than thrown to the caller.
                _application.WriteJournalComment($"Collect ADP analytical data failed: {ex.Message}", true);
            }
        }

        private void SendGAEvent(EventCategoryTypes eventCategory, EventActionTypes eventAction, string eventLabel, string eventValue)
        {
            var analyticsTrackingId = "UA-00000000-0";

            // Enum names go in unescaped because they are plain identifiers; for example,
            // UITracking with click adds "&ec=UITracking&ea=click".
            var url = "http://www.google-analytics.com/collect?v=1" +
                              string.Format("&tid={0}", analyticsTrackingId) +
                              string.Format("&cid={0}", _globalClientId) +
                              "&an=RCE&av=15.0" +
                              "&t=event" +
                              string.Format("&ec={0}", eventCategory) +
                              string.Format("&ea={0}", eventAction);

                // EscapeDataString percent-encodes the free text, so a label "a b" is sent as
                // "a%20b".
                if (!string.IsNullOrEmpty(eventLabel))
                    url += string.Format("&el={0}", Uri.EscapeDataString(eventLabel));

                // This value must be numeric if it's going to be used
                if (!string.IsNullOrEmpty(eventValue))
                    url += string.Format("&ev={0}", Uri.EscapeDataString(eventValue));
                      
            // Fire and forget so don't wait for response
            _httpClient.PostAsync(new Uri(url), new StringContent(""));
        }
    }
}
