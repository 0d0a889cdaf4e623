/*
 * Registers the add-in with Revit at startup. It takes over two built-in Revit commands, the cloud
 * photo render and the render gallery, and routes their execution to RenderCommand and
 * Go2MyGalleryCommand. It also decides when each of those commands is enabled. It hooks
 * application closing so that, while RenderCommand.CancellationTokensPool still holds tokens, the
 * shared upload dialog is shown modally before Revit exits. Startup also stores the UI language in
 * Config and lets RevitRibbonUIUtils register its ribbon events; shutdown only reports success.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using Autodesk.Revit.DB.SPD;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.RaaS.API;
using Autodesk.RaaS.RevitAddin.Properties;
using Exception = System.Exception;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// application entry
    /// </summary>
    public class EApplication : IExternalApplication
    {
        #region IExternalApplication Members
        /// <summary>
        /// Startup Autodesk.Revit , this is called when autodesk.revit startup.
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnStartup(UIControlledApplication application)
        {
            // hook the application closing event
            application.ApplicationClosing += new EventHandler<ApplicationClosingEventArgs>(application_ApplicationClosing);

            // register background ribbon reset function
            RevitRibbonUIUtils.registerEvensForRevitRibbonUI(application);

            // used for preselect language of knowledge center
            Config.LanguageType = (int)application.ControlledApplication.Language;

            // hook and register status changed event for render button
            RevitCommandId idRender = RevitCommandId.LookupCommandId("ID_PHOTO_RENDER_IN_CLOUD");
            // CreateAddInCommandBinding takes over Revit's own handling of this command id, so the
            // Executed and CanExecute handlers below decide what the button does and when it is
            // enabled.
            AddInCommandBinding bindingRenderCmd = application.CreateAddInCommandBinding(idRender);
            bindingRenderCmd.Executed += this.bindingRenderCmd_Executed;
            bindingRenderCmd.CanExecute += this.bindingRenderCmd_CanExecute;

            // hook and register status changed event for gallery button
            RevitCommandId idGallery = RevitCommandId.LookupCommandId("ID_PHOTO_RENDER_GALLERY");
            // The gallery command is bound the same way, but its CanExecute is looser than
            // render's: it needs only an open document.
            AddInCommandBinding bindingGalleryCmd = application.CreateAddInCommandBinding(idGallery);
            bindingGalleryCmd.Executed += this.bindingGalleryCmd_Executed;
            bindingGalleryCmd.CanExecute += this.bindingGalleryCmd_CanExecute;

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// A nonempty token pool means at least one upload task from RenderCommand._Render has not
        /// run its continuation yet. The dialog is hidden first if already visible, because
        /// WinForms refuses ShowDialog on a visible form. It is then reopened modally and on top,
        /// which blocks this closing handler until the dialog is closed.
        /// </summary>
        private void application_ApplicationClosing(object sender, ApplicationClosingEventArgs e)
        {
            if (RenderCommand.CancellationTokensPool.Count > 0)
            {
                if (RenderCommand.UploadingProgressDialog.Visible)
                {
                    RenderCommand.UploadingProgressDialog.Hide();
                }

                RenderCommand.UploadingProgressDialog.ContinueToShow();
                RenderCommand.UploadingProgressDialog.TopMost = true;
                RenderCommand.UploadingProgressDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Shutdown Autodesk.Revit, this is called when autodesk.revit closed.
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
        #endregion

        #region Gallery button event handle
        /// <summary>
        /// Unlike render, the gallery command stays enabled on read-only documents and in viewer
        /// mode. A sender that is not a UIApplication throws instead of disabling the command.
        /// </summary>
        void bindingGalleryCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication app = sender as UIApplication;
            if (app == null)
            {
                throw new Exception("from render command execution.");
            }

            e.CanExecute = (app.ActiveUIDocument != null);
        }

        /// <summary>
        /// Login and navigation are left entirely to Go2MyGalleryCommand, and the Result it returns
        /// is discarded here.
        /// </summary>
        private void bindingGalleryCmd_Executed(object sender, ExecutedEventArgs e)
        {
            UIApplication app = sender as UIApplication;
            if (app == null)
            {
                throw new Exception("from gallery command execution.");
            }

            Go2MyGalleryCommand cmd = new Go2MyGalleryCommand();
            cmd.Execute();
        }
        #endregion

        #region Render Command Event handle
        /// <summary>
        /// Render needs an open document that is editable and outside viewer mode. The &amp;&amp;
        /// chain short-circuits, so Document is never read when ActiveUIDocument is null.
        /// </summary>
        void bindingRenderCmd_CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            if (uiApp == null)
            {
                throw new Exception("from render command execution.");
            }

            e.CanExecute = (uiApp.ActiveUIDocument != null) && (!uiApp.ActiveUIDocument.Document.IsReadOnly)
                && (!uiApp.IsViewerModeActive);
        }

        /// <summary>
        /// A new RenderCommand is made per click, but its job list, timer, counters and flags are
        /// static, so successive clicks share one polling pipeline.
        /// </summary>
        private void bindingRenderCmd_Executed(object sender, ExecutedEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            if (uiApp == null)
            {
                throw new Exception("from render command execution.");
            }

            RenderCommand cmd = new RenderCommand();
            cmd.Execute(uiApp);
        }
        #endregion
    }
}
