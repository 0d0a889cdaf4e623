/*
 * Sends Project Browser search terms and browser start-up results to desktop analytics as
 * component waypoint records, through the Revit controlled application. The lazily created single
 * instance must get SetApplication before any collect call. Until then, collectData returns
 * without sending anything. Each public collect method builds a string dictionary of attributes.
 * collectData wraps that dictionary in a Core facet tagged with the component name and type, then
 * sends it under the add-in id. InvalidObjectException is swallowed, and any other exception is
 * written to the journal instead of being thrown.
 */
using System;
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK.Facets;
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using UserInterfaceUtility.Framework.ADP;

namespace ProjectBrowser
{
    public class ProjectBrowserAdpAnalytics
    {
        private const string projectBrowserComponentName = "Rvt.ProjectBrowser";
        private const string projectBrowserComponentType = "waypoint";
        private const string att_searchKeyword = "Rvt.Attr.SearchKeyword";
        
        /// <summary>
        /// Lazy in its default thread-safe mode runs the private constructor once, on the first
        /// read of Instance.
        /// </summary>
        private static Lazy<ProjectBrowserAdpAnalytics> instance = new Lazy<ProjectBrowserAdpAnalytics>(() => new ProjectBrowserAdpAnalytics());
        private Autodesk.Revit.DB.AddInId addInId;
        private ControlledApplication application;
        
        private ProjectBrowserAdpAnalytics(){}

        /// <summary>
        /// Both fields are set here, and collectData sends nothing while either is still null.
        /// </summary>
        public void SetApplication(UIControlledApplication application)
        {
            this.addInId = application.ActiveAddInId;
            this.application = application.ControlledApplication;
        }

        public static ProjectBrowserAdpAnalytics Instance => instance.Value;

        private void collectData(IDictionary<string, string> dataset)
        {
            // A call made before SetApplication, or a null dataset, is dropped silently rather
            // than raising.
            if (application == null || addInId == null || dataset == null)
            {
                return;
            }
            try
            {
                var core = new Autodesk.ADPDesktopSDK.Facets.Core(null);
                core.Scope = Autodesk.ADPDesktopSDK.Facets.Core.ScopeEnum.Component;
                core.Type = Autodesk.ADPDesktopSDK.Facets.Core.TypeEnum.Waypoint;
                var cFacet = core.Facet<Component>();
                cFacet.ComponentName = projectBrowserComponentName;
                cFacet.ComponentType = projectBrowserComponentType;
                // Every entry becomes one component attribute, so an empty dataset still sends a
                // record with only the name and type.
                foreach (var pair in dataset)
                {
                    cFacet.SetComponentAttribute(pair.Key, pair.Value);
                }
                application.SendAdpData(this.addInId, core);
            }
            catch (InvalidObjectException)
            {
                // normal issue, ignore.
            }
            catch (Exception ex)
            {
                application.WriteJournalComment($"Collect WebPB analytical data failed: {ex.Message}", true);
            }
        }

        /// <summary>
        /// Each call sends one record holding the search string under the keyword attribute, even
        /// when the string is empty or null.
        /// </summary>
        public void CollectSearchData(string searchString)
        {
            var contents = new Dictionary<string, string>();
            contents[att_searchKeyword] = searchString;
            collectData(contents);
        }

        /// <summary>
        /// Both overloads pass the event args to AdpUtility.ToAdpDataset and send whatever
        /// dictionary it returns. A null result is stopped by the guard in collectData.
        /// </summary>
        public void collectBrowserInitializationResult(IsBrowerInitializedChangedEventArgs args)
        {
            collectData(AdpUtility.ToAdpDataset(args));
        }
        public void collectBrowserInitializationResult(BrowserInitializationFailedArgs args)
        {
            collectData(AdpUtility.ToAdpDataset(args));
        }
    }
}
