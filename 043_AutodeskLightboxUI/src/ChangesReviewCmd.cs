using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using Autodesk.LightboxUI.ChangesReview;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// ChangesReview command class.
    /// </summary>
    public class ChangesReviewCmd : LBCmdBinding
    {
        /// <summary>
        /// When true the command stays disabled in every document.
        /// </summary>
        private bool _disableInDoDEnv;
        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="disableInDoDEnv"></param>
        internal ChangesReviewCmd(UIControlledApplication application, bool disableInDoDEnv = false) : base(application, "ID_COORDINATIONMODEL_CHANGESREVIEW")
        {
            _disableInDoDEnv = disableInDoDEnv;
        }

        /// <summary>
        /// Overrides the CanExecute method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool bEnableCommand = false;
            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;

            //if uiDoc != null and the Discovery Dock is not invoked in Lightbox shared parameter and uiDoc is no family document,
            //the CanExecute command is set to true.
            if (null != uiDoc?.Document && !uiDoc.Document.IsFamilyDocument && !_disableInDoDEnv)
            {
                bEnableCommand = true;
            }
            args.CanExecute = bEnableCommand;

            //checks the status of the Changes Review command
            args.IsChecked = ChangesReviewDockablePaneHelper.GetInstance().IsShown();
        }

        /// <summary>
        /// Overrides the Execute method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            UIApplication uiApp = sender as UIApplication;

            try 
	        {	        
		        bool bShowState = ChangesReviewDockablePaneHelper.GetInstance().IsShown();
                // Toggles the pane: shown becomes hidden and hidden becomes shown.
                ChangesReviewDockablePaneHelper.GetInstance().Show(uiApp, !bShowState);
	        }
	        catch (Exception e)
	        {
		        Application.PostInHouseDbgWarn(e.Message, "Jamie Roe", "09-Jan-2023");
	        }
        }
    }
}
