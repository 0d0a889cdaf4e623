/*
 * Hosts an embedded browser that loads the render-settings web page with a POST of this scene's
 * views, sizes the window to the page's content, and hooks the page's Render and Cancel buttons
 * back into .NET. The constructor wires every browser handler before setting the address, so the
 * first request is already customized. On Render, the page's job JSON, selected cameras and e-mail
 * flag are copied into the public properties, and the window closes with DialogResult true. On
 * Cancel, it closes with DialogResult false, and on a failed load it reports a connection failure
 * and closes.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using Autodesk.RaaS.RevitAddin.Properties;
using System;
using System.Windows;
using UserInterfaceUtility.Framework.Processes;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.UI.Windows.WebOnDesktop.Controls;
using Autodesk.UI.Windows;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.RaaS.RevitAddin.Utility;
using System.Text.RegularExpressions;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// Interaction logic for OnlineRenderDialogFly.xaml
    /// </summary>
    public partial class OnlineRenderDialogFly : ChildWindow
    {
        private RenderSetting m_renderSetting;

        /// <summary>
        /// The job json
        /// </summary>
        public string JobJson { get; set; }

        /// <summary>
        /// Sum of all selected cameras
        /// </summary>
        public string SelectedCameras { get; set; }

        /// <summary>
        /// Is render complete notify user check box is checked?
        /// </summary>
        public bool NotifyUserByMail { get; set; }

        /// <summary>
        /// Only the Cef browser returns script results as JSON-quoted strings. For Cef,
        /// Regex.Unescape turns "{\"a\":1}" into "{"a":1}", and the first and last characters are
        /// then dropped to give {"a":1}. Results from other implementations, or of length 1, pass
        /// through unchanged, and null becomes empty.
        /// </summary>
        private static string UnescapeJSResult(string jsResult)
        {
            if (!string.IsNullOrEmpty(jsResult))
            {
                if (WebBrowserControl.Implementation == BrowserImplementation.Cef)
                {
                    jsResult = Regex.Unescape(jsResult);
                    // remove leading and trailing double quotes -- for cef only
                    if (jsResult.Length > 1)
                    {
                        jsResult = jsResult.Remove(0, 1);
                        jsResult = jsResult.Remove(jsResult.Length - 1, 1);
                    }
                }
            }
            return jsResult ?? string.Empty;
        }

        internal OnlineRenderDialogFly(UIApplication app, ref RenderSetting setting, string active3DView, string userId, string sceneId, string productVersion)
        {
            IntPtr handle = app.MainWindowHandle;

            this.SaveWindowSettings = false;
            base.SetParent(handle);

            InitializeComponent();
            this.Title = Properties.Resources.STR_BUTTON_RENDERONLINE;

            m_renderSetting = setting;
            var instance = Autodesk.Revit.AdWebServicesBaseUI.GetInstance();
            // This base URL is used twice: to build the address to load, and as the prefix that
            // CustomizeRequest matches.
            var settingWidgetUrl = Config.ServiceUrl + "/render/setting";
            var urlParameters = new List<RequestParam>();
            urlParameters.Add(new RequestParam("lang", Config.GetLanguage()));
            {
                // The token and the JSON body are computed once here and reused by every later
                // request to the settings URL.
                var accessToken = RaaSServiceEntry.GetAdSSOOAuth2AccessToken();
                RenderingSettingParams postData = BuildPostData(userId, sceneId, productVersion, active3DView);
                var json = Autodesk.RaaS.RevitAddin.Utility.JSONHelper.ToJson(postData);
                var url = RaaSServiceEntry.GetUrlWithParameter(settingWidgetUrl, urlParameters);

                // Exposes the host object to page script as window.dotNetHost, which the click
                // listener injected after loading calls into.
                m_browser.RegisterHostObjects += (s, e) =>
                {
                    e.RegisterHostObject("dotNetHost", new JavascriptHostObject(this, m_browser));
                };

                m_browser.CustomizeRequest += (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.Address))
                    {
                        return;
                    }

                    // Any address that begins with the settings URL is turned into a POST carrying
                    // the JSON body and a bearer token. Other requests go out untouched.
                    if (e.Address.StartsWith(settingWidgetUrl))
                    {
                        e.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                        e.Headers.Add("Authorization", "Bearer " + accessToken);
                        e.PostData = Encoding.UTF8.GetBytes(json);
                        e.Method = "POST";
                        e.Handled = true;
                    }
                };

                m_browser.FrameLoaded += async (s, e) =>
                {
                    // Subframe loads are ignored, so sizing and hook-up happen only for the main
                    // document.
                    if (!e.IsMainFrame)
                    {
                        return;
                    }

                    // The page measures its own body scroll size plus margins and returns each
                    // value as a string.
                    var width = await m_browser.ExecuteJavascript("(function() { let style = window.getComputedStyle(document.body); return document.body.scrollWidth + parseInt(style.marginLeft) + parseInt(style.marginRight); })();");
                    var height = await m_browser.ExecuteJavascript("(function() { let style = window.getComputedStyle(document.body); return document.body.scrollHeight + parseInt(style.marginTop) + parseInt(style.marginBottom); })();");
                    double docWidth = m_browser.Width, docHeight = m_browser.Height;
                    // Both values must parse, or the browser keeps its current size and the window
                    // is not re-centered.
                    if (double.TryParse(width, out docWidth) && double.TryParse(height, out docHeight))
                    {
                        // The resize and re-centering are run through the window's dispatcher,
                        // because they touch WPF properties.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            m_browser.Width = docWidth;
                            m_browser.Height = docHeight;
                            CenterOnWindow(handle);
                        }));
                    }

                    // The page is measured even when the load failed, but the buttons are hooked
                    // up only on success.
                    if (e.Success)
                    {
                        // A single document-level listener routes clicks by element id: wpl_render
                        // goes to onRenderClick and wpl_cancel to onCancelClick.
                        await m_browser.ExecuteJavascript("document.addEventListener('click', function(evnt) { if('wpl_render' === evnt.srcElement.id) window.dotNetHost.onRenderClick(); if('wpl_cancel' === evnt.srcElement.id) window.dotNetHost.onCancelClick(); });");
                    }
                    else
                    {
                        MSG.ShowConnectionFailure();
                        this.Close();
                    }
                };

                // The window is also centered over the Revit main window as soon as its native
                // handle exists, before any page has loaded.
                this.SourceInitialized += (s, e) =>
                {
                    CenterOnWindow(handle);
                };

                // Setting the address starts navigation, which is why it comes after all the
                // handlers above are attached.
                m_browser.Address = url;
            }
        }

        /// <summary>
        /// Sorts the view list in place, then adds one Rendering per view in that sorted order. A
        /// solar-study view becomes StillAndSolar. The index of the view whose name equals
        /// active3dView becomes DefaultCameraIndex, and if names repeat, the last match wins.
        /// Example: sorted views A, B, C with B active give DefaultCameraIndex 1.
        /// </summary>
        private RenderingSettingParams BuildPostData(string userId, string sceneId, string productVersion, string active3dView)
        {
            RenderingSettingParams renderSettings = new RenderingSettingParams()
            {
                UserId         = userId,
                SceneId        = sceneId,
                ConsumerServiceKey = "revit",
                ProductVersion = productVersion
            };
            m_renderSetting.ViewsList.Sort();
            for (int index = 0; index < m_renderSetting.ViewsList.Count; index++)
            {
                string camName = m_renderSetting.ViewsList[index].ViewName;
                ElementId viewId = m_renderSetting.ViewsList[index].ViewId;
                bool isSolarStudy = m_renderSetting.ViewsList[index].IsSolarStudy;
                if (camName == active3dView)
                {
                    renderSettings.DefaultCameraIndex = index;
                }
                renderSettings.Renderings.Add(new Rendering
                {
                    RenderCameraName = camName,
                    RenderingType = isSolarStudy ? RenderingType.StillAndSolar : RenderingType.Still
                });
            }
            return renderSettings;
        }

        /// <summary>
        /// COM-visible with no class interface, so that page script can call the methods through
        /// dotNetHost.
        /// </summary>
        [ClassInterface(ClassInterfaceType.None)]
        [ComVisible(true)]
        public  sealed class JavascriptHostObject
        {
            private OnlineRenderDialogFly m_window;
            private WebBrowserControl m_browser;

            public JavascriptHostObject(OnlineRenderDialogFly window, WebBrowserControl browser)
            {
                m_window = window;
                m_browser = browser;
            }

            /// <summary>
            /// Async void and invoked from script, so any exception it throws is not returned to a
            /// caller. With no window, browser or dispatcher it does nothing, and the dialog stays
            /// open.
            /// </summary>
            public async void onRenderClick()
            {
                if (m_window == null || m_browser == null)
                {
                    return;
                }

                if (m_window.Dispatcher == null)
                {
                    return;
                }

                // The Revit API must be invoked on the main thread when it is called outside of a command.
                m_window.JobJson = UnescapeJSResult(await m_browser.ExecuteJavascript("CreateRenderJob();"));
                // The three scripts run one after another, and each is awaited before the next
                // starts.
                m_window.SelectedCameras = UnescapeJSResult(await m_browser.ExecuteJavascript("getSelectedCameras();"));
                var result = await m_browser.ExecuteJavascript("document.getElementById('wpl_emailMe').checked");
                // The checkbox result is compared without regard to case, so "true" and "True" set
                // the flag, while anything else, including a missing element's result, clears it.
                m_window.NotifyUserByMail = "True".Equals(result, StringComparison.OrdinalIgnoreCase);
                m_window.Dispatcher.Invoke(new Action(() =>
                {
                    m_window.DialogResult = true;
                    m_window.Close();
                }));
            }

            /// <summary>
            /// Runs no page script. It closes the window on the dispatcher with DialogResult false,
            /// so the result properties are not set by it.
            /// </summary>
            public void onCancelClick()
            {
                if (m_window == null || m_browser == null)
                {
                    return;
                }

                if (m_window.Dispatcher == null)
                {
                    return;
                }
                m_window.Dispatcher.Invoke(new Action(() =>
                {
                    m_window.DialogResult = false;
                    m_window.Close();
                }));
            }
        };
    }
}
