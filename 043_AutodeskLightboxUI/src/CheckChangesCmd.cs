/*
 * Binds the check-changes command for one selected element that is an external data type instance
 * on the BIM 360 server with a valid Docs link. CanExecuteImpl caches that element's id.
 * ExecuteImpl uses the cached id to open the dockable pane in its check-for-changes mode with the
 * document's default palette data. It then starts updating the link of the element's type to the
 * latest external data.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using Autodesk.CoordinationModelDB;
using System.Linq;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// CheckChanges command class that handles the UI interface
    /// from the Ribbon and Context menu. 
    /// </summary>
    public class CheckChangesCmd : LBCmdBinding
    {
        #region private members

        /// <summary>
        /// Set only when the command is enabled and never reset, so ExecuteImpl acts on the last
        /// element that enabled it.
        /// </summary>
        private ElementId _selectedElementId = null;

        #endregion

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="application"></param>
        internal CheckChangesCmd(UIControlledApplication application) : base(application, @"ID_COORDINATION_CHECK_CHANGES")
        {
        }

        /// <summary>
        /// Overrides the CanExecute method
        /// </summary>
        protected override void CanExecuteImpl(object sender, CanExecuteEventArgs args)
        {
            bool bEnableCommand = false;

            UIApplication uiApp = sender as UIApplication;
            UIDocument uiDoc = uiApp?.ActiveUIDocument;

            if (null != uiDoc?.Document && !uiDoc.Document.IsFamilyDocument)
            {
                // Get user selection
                Selection selection = uiApp.ActiveUIDocument.Selection;
                if (null != selection)
                {
                    List<ElementId> selIds = selection.GetElementIds().ToList();
                    if (1 == selIds.Count)
                    {
                        var selId = selIds[0];

                        // Fetches every instance for that server and looks up the selected id. An
                        // id missing from the map, or one whose link is not valid, keeps the
                        // command disabled.
                        IDictionary<ElementId, ExternalDataType> extData = ExternalDataTypeManager.GetExternalDataTypeInstances(uiDoc.Document, BIM360ExternalDataTypeServer.Id);
                        if (null != extData && extData.ContainsKey(selId))
                        {
                            var extObj = extData[selId];
                            if (extObj != null)
                            {
                                if (extObj.IsValidAutodeskDocsLink())
                                {
                                    _selectedElementId = selId;

                                    bEnableCommand = true;
                                }
                            }
                        }
                    }
                }
            }

            args.CanExecute = bEnableCommand;
        }

        /// <summary>
        /// Overrides the Execute method
        /// </summary>
        protected override void ExecuteImpl(object sender, ExecutedEventArgs args)
        {
            UIApplication uiApp = sender as UIApplication;
            UIDocument  uiDoc  = uiApp?.ActiveUIDocument;

            if (null != _selectedElementId && ElementId.InvalidElementId != _selectedElementId && null != uiDoc)
            {
                try
                {
                    // The mode and default palette data are set on the shared pane helper before
                    // the pane is shown.
                    DockablePaneHelper.GetInstance().ShowDuringCheckForChanges(true);
                    DockablePaneHelper.GetInstance().SetDefaultPaletteData(uiDoc.Document);

                    DockablePaneHelper.GetInstance().Show(uiApp);
                    // Uses the selected element's type id. The null-conditional chain yields null
                    // if the document or element is gone, and that null is passed on as is.
                    ElementId typeId = uiDoc.Document?.GetElement(_selectedElementId)?.GetTypeId();
                    ExternalDataTypeManager.BeginUpdateLinkToLatestExternalData(uiDoc.Document, typeId);
                }
                catch (Exception e)
                {
                    // Failures are logged as an internal debug warning and are not shown to the
                    // user.
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Alex Doe", "2021/07/26");                   
                }                
            }
        }
    }
}
