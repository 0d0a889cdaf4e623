/*
 * Exposes a COM-visible object that the web page in the Changes pane calls, and through which .NET
 * code calls the page back. The pull methods getDocData and getChangesData fetch data from the
 * DockablePaneHelper singleton and return it as JSON, or null when there is none or serialization
 * fails. The page registers its JavaScript functions through the set...Callback methods. The push
 * methods serialize data and invoke the matching callback, passing null when there is nothing to
 * send.
 */
using System;
using System.Windows.Ink;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Autodesk.Revit.ApplicationServices;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using System.Globalization;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.CoordinationModelDB;
using Autodesk.LightboxDB;
using LightboxCore.Repository;
using LightboxCore;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// ComVisible makes the public methods callable from the page's script.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ExternalModelChangesBrowserInterop
    {
        private string _language;

        private WebBrowserControl _webControl;
        IJavaScriptCallback _rvtSelectionChangedCallback;
        IJavaScriptCallback _dataUpdatedCallback;
        IJavaScriptCallback _docDataUpdatedCallback;
        IJavaScriptCallback _showLoadingCallback;

        public ExternalModelChangesBrowserInterop(WebBrowserControl webControl, string language)
        {
            // Copies the current thread's cultures into the defaults for new threads, so threads
            // started later format and localize like this one.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;
            
            // A null or empty language falls back to "en".
            _language = !string.IsNullOrEmpty(language) ? language : "en";

            _webControl = webControl;
        }

        public string getLanguage()
        {
            return _language;
        }

        public string getDocData()
        {

            string jsonString = null;

            try
            {
                JSRevitDocState docData = DockablePaneHelper.GetInstance().GetDocState();
                if (docData != null)
                {
                    jsonString = JsonConvert.SerializeObject(docData);
                }
            }
            catch (Exception e)
            {
                // Failures are reported as a debug warning carrying the exception message, and the
                // page then gets null.
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Jordan Vale", "2021/07/26");
            }

            return jsonString;
        }

        public string getChangesData()
        {

            string jsonString = null;

            try
            {
                var data = DockablePaneHelper.GetInstance().GetModelChangesData();
                if (data != null)
                {
                    jsonString = JsonConvert.SerializeObject(data);
                }
            }
            catch (Exception e)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Jordan Vale", "2021/07/26");
            }

            return jsonString;
        }

        /// <summary>
        /// onApplyRules and onIgnoreChanges act on the element currently selected in the modeless
        /// UI, and do nothing when no modeless UI exists.
        /// </summary>
        public void onApplyRules()
        {
            DockablePaneHelper.GetInstance().ApplyRules();
        }

        public void onIgnoreChanges()
        {
            DockablePaneHelper.GetInstance().IgnoreChanges();
        }

        public void setRvtSelectionChangedCallback(object javascriptCallback)
        {
            _rvtSelectionChangedCallback?.Dispose();
            // Each setter disposes the previous callback before replacing it, so only the latest
            // function is kept; a callback never set stays null when invoked below.
            _rvtSelectionChangedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setDataUpdatedCallback(object javascriptCallback)
        {
            _dataUpdatedCallback?.Dispose();
            _dataUpdatedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void setDocDataUpdatedCallback(object javascriptCallback)
        {
            _docDataUpdatedCallback?.Dispose();
            _docDataUpdatedCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }
        public void setShowLoadingCallback(object javascriptCallback)
        {
            _showLoadingCallback?.Dispose();
            _showLoadingCallback = _webControl.CreateJavaScriptCallback(javascriptCallback);
        }

        public void SelectionChanged(JSExternalModelElementData param)
        {
            string jsonString = null;
            // A missing element name counts as no selection, and the page receives null.
            if (param != null && param.ElemName != null)
            {
                jsonString = JsonConvert.SerializeObject(param);
            }

            JavaScriptHelper.InvokeJavaScriptCallback(_rvtSelectionChangedCallback, jsonString);
        }

        public void ChangesDataUpdated(JSExternalModelChangesData param)
        {
            string jsonString = null;
            if(param != null)
            {
                try
                {
                    // Serialization errors are only reported; the callback still runs, with null.
                    jsonString = JsonConvert.SerializeObject(param);
                }
                catch(Exception e)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Jordan Vale", "2021/07/26");
                }
            }

            JavaScriptHelper.InvokeJavaScriptCallback(_dataUpdatedCallback, jsonString);
        }

        public void DocDataUpdated(JSRevitDocState param)
        {
            string jsonString = null;
            if (param != null)
            {
                try
                {
                    jsonString = JsonConvert.SerializeObject(param);
                }
                catch (Exception e)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Casey Lind", "2021/08/17");
                }
            }

            JavaScriptHelper.InvokeJavaScriptCallback(_docDataUpdatedCallback, jsonString);
        }
        public void ShowLoading(bool show)
        {
            // The flag is passed to the page as it is, without JSON serialization.
            JavaScriptHelper.InvokeJavaScriptCallback(_showLoadingCallback, show);
        }
    }
}
