/*
 * Revit external application entry point. OnStartup stores the UIControlledApplication in static
 * fields so that GetUIControlledApplication can hand it out later. It also passes the controlled
 * application to the analytics singleton, subscribes to DocumentOpened, and registers the load
 * case command binding when the settings allow it.
 */
using Autodesk.LCasUI;
using Autodesk.LCasUI.Analytics;
using Autodesk.LightboxUI;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace Autodesk.LCASUIClient
{
    public class Main : IExternalApplication
    {
        #region Private Fields

        private IList<LBCmdBinding> _commands;

        #endregion

        #region Private Static Fields

        private static UIControlledApplication m_application;
        private static bool m_applicationSet;

        #endregion

        #region Public Methods

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        //used by some other extension to get a UIApplicatio in running session of Revit:
        public static UIControlledApplication GetUIControlledApplication()
        {
            // m_applicationSet becomes true only inside OnStartup, so calls made before startup
            // get null.
            if (m_applicationSet)
            {
                return m_application;
            }
            else
            {
                return null;
            }
        }

        public Result OnStartup(UIControlledApplication application)
        {
            m_application = application;
            m_applicationSet = true;
            AddRibbonAccessPoints(application);
            LCasUIADPAnalytics.Instance.SetApplication(application.ControlledApplication);
            application.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            // LCRibbonActive is a string setting. bool.Parse throws on any value other than true
            // or false, which would abort startup.
            if (bool.Parse(Settings1.Default.LCRibbonActive))
            {
                // IgnoreDebugMode is compared case-sensitively with "true". Otherwise, the command
                // is created only when the debug mode "EnableOldLoadCombinationsUI" is not set.
                if (Settings1.Default.IgnoreDebugMode == "true" || !Application.IsDebugModeSet("EnableOldLoadCombinationsUI"))
                {
                    _commands = new List<LBCmdBinding>();
                    _commands.Add(new AddLoadCaseCmd(application, "ID_STRUCTURAL_SETTINGS_LOAD_COMB"));
                }
            }
            return Result.Succeeded;
        }

        private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {

        }

        #endregion

        #region Private Methods

        private void AddRibbonAccessPoints(UIControlledApplication application)
        {
        }

        #endregion
    }
}
