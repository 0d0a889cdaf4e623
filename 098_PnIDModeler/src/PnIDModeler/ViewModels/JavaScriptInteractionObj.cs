/*
 * Bridge object exposed to the embedded viewer's script through COM. Script calls its lowercase
 * getters to fetch the access token, URN, region and line handles from the owning view model, and
 * reports selections and errors back. Script also registers callbacks through the set methods, and
 * the host later calls zoomToNode, selectNode, changeDrawing and screenShot, which invoke those
 * stored callbacks. SetBrowserControl must be called before any callback is registered or any
 * dialog or log call is made, because those use the control's callback factory and dispatcher.
 * Token and URN are cached in properties, so a value is still returned when no drawing is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

using System.Windows;
using System.Windows.Controls;
using PnIDModeler.Resources;
using PnIDModeler.Models;
using AddInJournalClient;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Newtonsoft.Json;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Makes the public members reachable from script through COM without generating a class
    /// interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class JavaScriptInteractionObj
    {
        #region Public members

        public string NewAccessToken
        {
            get;
            set;
        }

        public string NewUrn
        {
            get;
            set;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string accessToken()
        {
            // When the parent is a parts list with a selected drawing, the token is refreshed from
            // that drawing. Otherwise the last value stored in NewAccessToken, which may be null,
            // is returned.
            if (_parent != null)
            {
                PartsListViewModel partsListViewModel = _parent as PartsListViewModel;
                if (partsListViewModel != null && partsListViewModel.SelectedDrawing != null)
                {
                    NewAccessToken = partsListViewModel.SelectedDrawing.AccessToken;
                }
            }
            return NewAccessToken;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string urn()
        {
            // Follows the same pattern as accessToken: the selected drawing's URN wins, otherwise
            // the URN last stored, for example by changeDrawing, is returned.
            if (_parent != null)
            {
                PartsListViewModel partsListViewModel = _parent as PartsListViewModel;
                if (partsListViewModel != null && partsListViewModel.SelectedDrawing != null)
                {
                    NewUrn = partsListViewModel.SelectedDrawing.ViewerURN;
                }
            }
            return NewUrn;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string region()
        {
            if (_parent != null)
            {
                // Reads the project from the parent view model; with no parent the result is null.
                return _parent.SelectedProject.Region;
            }
            return null;            
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string getPartListHanders()
        {
            // Handles are returned only while the modeler's current page is a ViewerPanelViewModel
            // showing a PartsListViewModel and a drawing and a line are selected. Any other state
            // gives null.
            if (_parent != null)
            {
                PartsListViewModel partsListViewModel = _parent as PartsListViewModel;
                if (partsListViewModel != null && partsListViewModel.SelectedDrawing != null 
                    && partsListViewModel.SelectedLine != null)
                {
                    ViewerPanelViewModel viewerPanelViewModel = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                    if (viewerPanelViewModel != null && viewerPanelViewModel.CurrentPanel as PartsListViewModel != null)
                    {
                        return partsListViewModel.getLineGroupHandlers();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string getProperties(string handle)
        {
            return string.Empty;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string selectionChanged(string handle)
        {
            if (_parent != null)
            {
                PartsListViewModel partsListViewModel = _parent as PartsListViewModel;
                if (partsListViewModel != null)
                {
                    // Passes the clicked handle to the parts list so it can place the matching
                    // part. Script always gets an empty string back.
                    partsListViewModel.PlacePartFromHandle(handle);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string ErrorFunction()
        {
            return null;
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string getLMVErrorButtonTitle()
        {
            return ResourceMain.LMVErrorButtonTitle;
        }

        public void notifyLMVPageLoaded()
        {
            // Records the page-loaded event in the journal with an empty action.
            JournalWriter.WriteAsyncEvent("LMVPageLoaded", () =>
            {
            }, -1);
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public string getLMVError(int errType)
        {
            string error = "";
            // Codes 1 to 4 map to specific localized messages, and any other code maps to the
            // general one. The chosen text is also logged to PnIDWaypoint before it is returned.
            switch (errType)
            {
                case 1:error = ResourceMain.LVMNeedAURN;
                    break;
                case 2:error = ResourceMain.LVMLoadError;
                    break;
                case 3:error = ResourceMain.LVMIntializeError;
                    break;
                case 4:error = ResourceMain.LVMUrnNotReady;
                    break;
                default:error = ResourceMain.LVMError;
                    break;
            }

            Dictionary<string, string> PDInfo = new Dictionary<string, string>();
            PDInfo.Add(PnIDWaypoint.att_lmvError, error);
                
            PnIDWaypoint.Instance.collectADPData(PDInfo);
            return error;
        }

        #region Revit functions related with Apis

        public void setZoomToNodeCallback(object javascriptCallback)
        {
            // Any earlier callback is disposed before the new one replaces it, so only one
            // callback of each kind is held. _browserControl must already be set.
            m_zoomToNodeCallback?.Dispose();
            m_zoomToNodeCallback = _browserControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setSelectNodeCallback(object javascriptCallback)
        {
            m_selectNodeCallback?.Dispose();
            m_selectNodeCallback = _browserControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setChangeDrawingCallback(object javascriptCallback)
        {
            m_changeDrawingCallback?.Dispose();
            m_changeDrawingCallback = _browserControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setScreenShotCallback(object javascriptCallback)
        {
            m_screenShotCallback?.Dispose();
            m_screenShotCallback = _browserControl.CreateJavaScriptCallback(javascriptCallback);
        }

        /// <summary>
        /// This method will be called from Revit
        /// </summary>
        public void zoomToNode(string handle)
        {
            // Forwards the handle to the callback registered by setZoomToNodeCallback.
            JavaScriptHelper.InvokeJavaScriptCallback(m_zoomToNodeCallback, handle);
        }

        /// <summary>
        /// This method will be called from Revit
        /// </summary>
        public void selectNode(string handle)
        {
            JavaScriptHelper.InvokeJavaScriptCallback(m_selectNodeCallback, handle);
        }

        /// <summary>
        /// This method will be called from Revit
        /// </summary>
        public void changeDrawing(string urn, string handle)
        {
            // The new URN is stored first, so a later urn() call returns it when no drawing is
            // selected. The callback receives region, URN and handle in that order.
            NewUrn = urn;
            JavaScriptHelper.InvokeJavaScriptCallback(m_changeDrawingCallback, region(), urn, handle);
        }

        /// <summary>
        /// This method will be called from Revit
        /// </summary>
        public void screenShot(int width = 3840, int height = 2160)
        {
            // By default this requests a 3840 by 2160 capture from the registered callback.
            JavaScriptHelper.InvokeJavaScriptCallback(m_screenShotCallback, width, height);
        }

        /// <summary>
        /// This method will be called from JavaScript
        /// </summary>
        public void saveBase64Image(object base64DataObj)
        {
            // A payload that is not a string, or is empty, only posts a debug warning on the
            // control's thread.
            string base64Data = base64DataObj as string;
            if (string.IsNullOrEmpty(base64Data))
            {
                _browserControl.Dispatcher.Invoke(() =>
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("The blob image from LMV is null or empty.", "Alex Sample", "03/11/2024", 205, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\PnIDModeler\\PnIDModeler\\ViewModels\\JavaScriptInteractionObj.cs");
                });
                return;
            }

            // Everything up to the first comma is dropped, which strips a header such as
            // data:image/png;base64,. With no comma, IndexOf returns -1 and the whole string is
            // decoded. Invalid base64 makes FromBase64String throw a FormatException.
            string base64 = base64Data.Substring(base64Data.IndexOf(",") + 1);
            byte[] data = Convert.FromBase64String(base64);

            // The save dialog runs through the browser control's dispatcher, so it opens on that
            // control's thread. Cancelling writes nothing, and an existing file at the chosen path
            // is overwritten.
            _browserControl.Dispatcher.Invoke(() =>
            {
                using (var saveDialog = new Autodesk.Revit.UI.FileSaveDialog("Image files|*.png||"))
                {
                    saveDialog.Title = "Export the screenshot of LMV in PnID to image file";
                    if (saveDialog.Show() == Autodesk.Revit.UI.ItemSelectionDialogResult.Confirmed)
                    {
                        string filePath = ModelPathUtils.ConvertModelPathToUserVisiblePath(saveDialog.GetSelectedModelPath());
                        File.WriteAllBytes(filePath, data);
                    }
                }
            });                
        }

        /// <summary>
        /// This method will be called from Revit
        /// </summary>
        public void postJavaScriptError(string message)
        {
            // The log message includes the control's name, so it shows which browser the script
            // error came from.
            _browserControl.Dispatcher.Invoke(() =>
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgInfo("When interacted with " + _browserControl.Name + ", an Error occurred in the JavaScript: " + message, "Alex Sample", "03/11/2024", 237, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\PnIDModeler\\PnIDModeler\\ViewModels\\JavaScriptInteractionObj.cs");
            });
        }

        #endregion

        public WebBrowserControl _browserControl
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before the set*Callback methods and the dialog and log paths, since they all
        /// use this control.
        /// </summary>
        public void SetBrowserControl(WebBrowserControl browserControl)
        {
            _browserControl = browserControl;
        }

        #endregion

        #region Private members
        /// <summary>
        /// The parent supplies the selected project and, when it is a PartsListViewModel, the
        /// selected drawing and line.
        /// </summary>
        public JavaScriptInteractionObj(ModelingViewModel parent)
        {
            this._parent = parent;
        }

        private IJavaScriptCallback m_zoomToNodeCallback;
        private IJavaScriptCallback m_selectNodeCallback;
        private IJavaScriptCallback m_changeDrawingCallback;
        private IJavaScriptCallback m_screenShotCallback;

        private ModelingViewModel _parent;

        #endregion

        
    }
}
