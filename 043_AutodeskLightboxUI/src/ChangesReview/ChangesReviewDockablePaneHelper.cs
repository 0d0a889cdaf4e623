/*
 * Wraps one Revit dockable pane, identified by a fixed GUID, behind a single lazily created
 * instance. Registration stores the controlled application and controller that later calls depend
 * on; until it runs with a non-null application, IsShown reports false. Show and the dump routine
 * reach the pane through GetDockablePane, which turns lookup failures into null, and the
 * controller builds or dumps the page content.
 */
using Autodesk.Revit.UI;
using System;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.LightboxUI.ChangesReview
{
    public class ChangesReviewDockablePaneHelper
    {
        /// <summary>
        /// Registration and every lookup use this id, so the GUID must stay the same for the pane
        /// to be found.
        /// </summary>
        DockablePaneId m_ChangesReviewDockablePaneId = new Autodesk.Revit.UI.DockablePaneId(new System.Guid("C3136E66-B884-402C-88E4-3B3E51123C66"));
        internal DockablePaneId ChangesReviewDockablePaneId { get { return m_ChangesReviewDockablePaneId; } }

        UIControlledApplication _uiControlledApp = null;
        ChangesReviewController _changesReviewController = null;

        static ChangesReviewDockablePaneHelper Instance = null;
        /// <summary>
        /// Created on the first call; every later caller shares the application and controller
        /// stored in this one instance.
        /// </summary>
        public static ChangesReviewDockablePaneHelper GetInstance()
        {
            if(Instance == null)
                Instance = new ChangesReviewDockablePaneHelper();
            return Instance;
        }

        public void RegisterChangesReviewDockablePane(UIControlledApplication uiControlledApp, ChangesReviewController controller, IDockablePaneProvider paneProvider)
        {
            // With a null application nothing is stored or registered, so later lookups yield null
            // and IsShown stays false.
            if (uiControlledApp != null)
            {
                _uiControlledApp = uiControlledApp;
                _changesReviewController = controller;
                uiControlledApp.RegisterDockablePane(ChangesReviewDockablePaneId, Properties.Resources.String_ChangesReview, paneProvider);
            }
        }

        public bool IsShown()
        {
            bool shown = false;

            if (_uiControlledApp != null)
            {
                DockablePane pane = this.GetDockablePane();
                if (pane != null)
                {
                    if (pane.IsShown())
                        shown = true;
                }
            }

            return shown;
        }

        public void Show(Autodesk.Revit.UI.UIApplication app, bool show)
        {
            DockablePane pane = this.GetDockablePane();
            if (pane != null)
            {
                if(_changesReviewController != null)
                {
                    // Both branches require a controller; showing also needs app, and the page
                    // view is filled before the pane becomes visible.
                    if (show)
                    {
                        if(app != null)
                        {
                            _changesReviewController.ShowPageView(app);
                            pane.Show();
                        }
                    }
                    else
                    {
                        pane.Hide();
                    }
                }
            }
            else
            {
                Application.PostInHouseDbgWarn("Invalid dockable pane!", "Jane Doe", "13-Feb-2024");
            }
        }

        public DockablePane GetDockablePane()
        {
            DockablePane pane = null;

            try
            {
                // Before registration _uiControlledApp is null; the resulting exception reaches
                // the general catch, which posts a warning and leaves pane null.
                pane = _uiControlledApp.GetDockablePane(ChangesReviewDockablePaneId);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {   // Invalid dockable pane id.
            }
            catch (Exception ex)
            {   // Some other unknown error
                Application.PostInHouseDbgWarn(ex.Message, "John Roe", "05-Jan-2024");
            }

            return pane;
        }

        public void DumpPaletteContent()
        {
            // The dump runs only while the pane is visible; otherwise a debug warning is posted.
            if (IsShown())
            {
                _changesReviewController?.DumpPageContent();
            }
            else
                Application.PostInHouseDbgWarn("Dump failed because Coordination Model Changes palette is not shown!", "Jane Doe", "09-Mar-2023");
        }
    }
}
