/*
 * Lazily created singleton that sends Model Browser usage attributes to Revit's ADP analytics
 * channel. Every send builds a Core event with a Component facet named for the Model Browser,
 * attaches the attributes as component attributes and passes the event to SendAdpData with the
 * add-in id. setApplication must run first; until it stores the application and add-in id, every
 * collect call returns without sending. Failures are written to the Revit journal, except
 * InvalidObjectException, which is dropped silently.
 */
using System;
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UserInterfaceUtility.Framework.ADP;

namespace ModelBrowser
{
    public class ModelBrowserAdpAnalytics
    {
        private const string modelBrowserComponentName = "Rvt.ModelBrowser";
        private const string modelBrowserComponentType = "waypoint";

        private const string att_modelBrowserEnabled = "Rvt.Attr.ModelBrowserEnabled";
        private const string att_recentFileEnabled = "Rvt.Attr.RecentFileEnabled";

        private const string att_openCloudModelCommand = "Rvt.Attr.OpenCloudModelCommand";
        private const string att_publishCloudModelCommand = "Rvt.Attr.PublishCloudModelCommand";

        private const string att_toggleHome = "Rvt.Attr.ToggleHome";

        /// <summary>
        /// A Lazy&lt;T&gt; built from a factory uses its default thread-safe mode, so concurrent
        /// first reads of Instance still create a single object.
        /// </summary>
        private static Lazy<ModelBrowserAdpAnalytics> instance;
        static ModelBrowserAdpAnalytics()
        {
            instance = new Lazy<ModelBrowserAdpAnalytics>(() => { return new ModelBrowserAdpAnalytics(); });
        }

        private Autodesk.Revit.DB.AddInId addInId;
        private Autodesk.Revit.ApplicationServices.ControlledApplication application;
        private ModelBrowserAdpAnalytics()
        {
        }
        /// <summary>
        /// Stores both values that the send paths check for null; calling it again replaces them.
        /// </summary>
        public void setApplication(Autodesk.Revit.UI.UIControlledApplication application)
        {
            this.addInId = application.ActiveAddInId;
            this.application = application.ControlledApplication;
        }

        public static ModelBrowserAdpAnalytics Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public void collectInitialData(bool modelBrowserEnabled, bool recentFileEnabled)
        {
            // bool.ToString turns the flags into "True" or "False", and both attributes go out in
            // one event.
            Dictionary<string, string> dataset = new Dictionary<string, string>
            {
                { att_modelBrowserEnabled, modelBrowserEnabled.ToString() },
                { att_recentFileEnabled, recentFileEnabled.ToString() }
            };

            collectData(dataset);
        }

        /// <summary>
        /// Accepts a JSON object whose top-level properties become attributes, each value converted
        /// with JToken.ToString. Example: {"a":1,"b":"x"} sends a="1" and b="x", and a nested
        /// object is sent as its JSON text. Text that fails to parse is noted in the journal and
        /// nothing is sent.
        /// </summary>
        public void collectData(string jsonString, long duration = 0)
        {
            if (application == null || jsonString == null)
            {
                return;
            }

            JObject parsedJson = null;

            try
            {
                parsedJson = JObject.Parse(jsonString);
            }
            catch (JsonReaderException jre)
            {
                application.WriteJournalComment(String.Format("Invalid json is sent to ADP: {0}", jre.Message), true);
            }
            catch (System.Exception ex)
            {
                application.WriteJournalComment(String.Format("Collect ADP analytical data failed: {0}", ex.Message), true);
            }

            if (parsedJson == null)
            {
                return;
            }

            Dictionary<string, string> dataset = new Dictionary<string, string>();
            foreach(KeyValuePair<string, JToken> item in parsedJson)
            {
                if (item.Value != null && item.Value != null)
                {
                    dataset[item.Key] = item.Value.ToString();
                }
            }
                    
            collectData(dataset, duration);
        }

        private void collectData(string key, string value)
        {
            // An empty key or value means nothing is sent, so a single-attribute call with an
            // empty action string is dropped.
            if (application == null || addInId == null || String.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            try
            {
                var core = new Core(null)
                {
                    Scope = (Core.ScopeEnum)25, //Revit.None.View.UI
                    Type = (Core.TypeEnum)5 //Waypoint
                };
                var component = core.Facet<Component>();
                component.ComponentName = modelBrowserComponentName;
                component.ComponentType = modelBrowserComponentType;
                component.SetComponentAttribute(key, value);

                application.SendAdpData(addInId, core);
            }
            catch (Autodesk.Revit.Exceptions.InvalidObjectException ioe)
            {
                //ADP is disabled or S&U is not agreed
            }
            catch (System.Exception ex)
            {
                application.WriteJournalComment(String.Format("Collect ADP analytical data failed: {0}", ex.Message), true);
            }
        }

        /// <summary>
        /// All pairs go into one event together with the duration. An empty dataset still sends an
        /// event, carrying no attributes.
        /// </summary>
        private void collectData(IDictionary<string, string> dataset, long duration = 0)
        {
            if (application == null || addInId == null || dataset == null)
            {
                return;
            }

            try
            {
                var core = new Core(null)
                {
                    Duration = duration,
                    Scope = (Core.ScopeEnum)25, //Revit.None.View.UI
                    Type = (Core.TypeEnum)5 //Waypoint
                };
                var component = core.Facet<Component>();
                component.ComponentName = modelBrowserComponentName;
                component.ComponentType = modelBrowserComponentType;
                foreach(KeyValuePair<string, string> item in dataset) 
                {
                    component.SetComponentAttribute(item.Key, item.Value);
                }

                application.SendAdpData(addInId, core);
            }
            catch (Autodesk.Revit.Exceptions.InvalidObjectException ioe)
            {
                //ADP is disabled or S&U is not agreed
            }
            catch (System.Exception ex)
            {
                application.WriteJournalComment(String.Format("Collect ADP analytical data failed: {0}", ex.Message), true);
            }
        }

        public void collectOpenCloudModelData(string action)
        {
            collectData(att_openCloudModelCommand, action);
        }

        public void collectPulbishCloudModelData()
        {
            // The value is fixed, so every publish call records the same attribute value.
            collectData(att_publishCloudModelCommand, "Publish Latest");
        }

        public void collectToggleHomeData(string toggleHome)
        {
            collectData(att_toggleHome, toggleHome);
        }

        /// <summary>
        /// AdpUtility turns the event arguments into a dataset, which is sent as one event with no
        /// duration.
        /// </summary>
        public void collectBrowserInitializationResult(IsBrowerInitializedChangedEventArgs args)
        {
            var dataset = AdpUtility.ToAdpDataset(args);
            collectData(dataset);
        }

        public void collectBrowserInitializationResult(BrowserInitializationFailedArgs args)
        {
            var dataset = AdpUtility.ToAdpDataset(args);
            collectData(dataset);
        }
    }
}
