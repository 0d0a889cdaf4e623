/*
 * Hooks Revit's cloud family-load command so that it opens a web-based content dialog and loads
 * what the user downloads into the active document. At startup the add-in checks that the ribbon
 * button exists and is enabled. It then fills the shared HostApp singleton with locale, product
 * and build data, primes analytics, and binds the command's CanExecute, BeforeExecuted and
 * Executed events. On execution it enforces sign-in and a subscription gate and shows the modal
 * dialog. It then either loads every family from the dialog's download folder or downloads the
 * dialog's content data itself, deleting the files afterwards. The home page URL is fetched in the
 * background once Revit has initialized.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Windows;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using UserInterfaceUtility.Framework.Auth;
using UserInterfaceUtility.Framework.Locale;
using UIFramework;
using UserInterfaceUtility.Framework.Processes;
using UserInterfaceUtility.Framework.APIHandlers;
using ContentDelivery;
using ContentDelivery.Resources;
using IContentDeliveryApplication = Autodesk.Revit.UI.IExternalApplication;
namespace ContentDelivery
{
    class ContentDeliveryApplication : IContentDeliveryApplication
    {
        /// <summary>
        /// Fixed identifier under which the debug-only dockable pane is registered.
        /// </summary>
        DockablePaneId m_PaneId = new DockablePaneId(new System.Guid("{8E0858A8-D479-4816-A713-E3AF244C3E4F}"));
        UIControlledApplication m_uiApp;

        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication uiApp)
        {
            m_uiApp = uiApp;

            // By default we don't show this PaneProvider
            // it's only used for Developmental and testing purposes
            // typically this would not ship inside Revit
            if ( Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("ContentServiceON") )
            {
                PaneProvider providerForDocking = new PaneProvider();
                m_uiApp.RegisterDockablePane(m_PaneId, ResourceMain.ContentBrowserWindowTitle, providerForDocking);
            }

            // Everything below, including the command binding, happens only when the button is
            // present and enabled; otherwise the command is left unbound, though the
            // initialization handler below is still hooked.
            if (CheckandUpdateButtonVisiblity("ID_FAMILY_LOAD_CLOUD", false))
            {
                HostApp.Instance.Language = LocaleHelper.convertLanguage(m_uiApp.ControlledApplication.Language.ToString());
                HostApp.Instance.Categories = LocaleHelper.GetCategories();

                HostApp.Instance.ProductType = Enum.GetName(typeof(ProductType),m_uiApp.ControlledApplication.Product);
                HostApp.Instance.VersionBuild = m_uiApp.ControlledApplication.VersionBuild;

                ContentDeliveryAnalytics.Instance.setApplication(m_uiApp);

                ExternalEventsManager.Instance.RegisterHandlers(false);

                // LookupCommandId returns null for an unknown id; then the failure goes to the
                // journal and no handlers are attached.
                RevitCommandId commandId = RevitCommandId.LookupCommandId("ID_FAMILY_LOAD_CLOUD");
                if (commandId != null)
                {
                    AddInCommandBinding bind = m_uiApp.CreateAddInCommandBinding(commandId);
                    bind.BeforeExecuted += FamilyLoadCloudCommand_BeforeExecuted;
                    bind.CanExecute += LoadCloudCanExecute;
                    bind.Executed += LoadCloudExecuted;
                }
                else
                    HostApp.Instance.logJournalComment(@"LoadAutodeskFamily: Could not bind ID_FAMILY_LOAD_CLOUD");
            }
          
            // Registered unconditionally, so HostApp.HomePage is fetched even when the button
            // checks failed.
            uiApp.ControlledApplication.ApplicationInitialized += HandleApplicationInitialized;

            return Result.Succeeded;
        }

        private void HandleApplicationInitialized(object? sender, ApplicationInitializedEventArgs args)
        {
            ICloudConfigurationProvider _cloudConfigurationProvider = (sender as Autodesk.Revit.ApplicationServices.Application).GetExtendedApiService<ICloudConfigurationProvider>();
            // It is not uncommon for this to hang as well; since this call isn't vital to the operating of loading the downloaded file
            // we call this task and don't wait for the result
            Task.Run(() =>
            {
                // The wait on the async result blocks a thread-pool thread, not Revit's thread. If
                // the dialog opens before this assignment, GetHomePageUrl sees whatever HomePage
                // held before and uses its built-in address when that is empty.
                HostApp.Instance.HomePage = _cloudConfigurationProvider.GetLafOriginAsync().Result;
            });
        }

        /// <summary>
        /// Returns true only when the id names an enabled ribbon button; in that case a
        /// ControlHelperExtension tag has HideIfDisabled cleared. A disabled button returns false
        /// silently. A missing item, or one that is not a RibbonButton, is logged to the journal
        /// before returning false.
        /// </summary>
        private bool CheckandUpdateButtonVisiblity(string cmdId, bool searchActiveTabOnly = false)
        {
            if ((ComponentManager.Ribbon.FindItem(cmdId, searchActiveTabOnly) as Autodesk.Windows.RibbonButton) != null)

            {
                Autodesk.Windows.RibbonItem button = ComponentManager.Ribbon.FindItem(cmdId, searchActiveTabOnly) as Autodesk.Windows.RibbonButton;

                if (button.IsEnabled)
                {
                    if (button.Tag is ControlHelperExtension)
                        (button.Tag as ControlHelperExtension).HideIfDisabled = false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                HostApp.Instance.logJournalComment(@"LoadAutodeskFamily: Could not find button" + cmdId);
                return false;
            }

            return true;
        }

        private void FamilyLoadCloudCommand_BeforeExecuted(object sender, BeforeExecutedEventArgs e)
        {
            e.UsingCommandData = false;
        }

        private void LoadCloudExecuted(object sender, ExecutedEventArgs e)
        {
            // Sign-in comes first; if the SSO flow fails, nothing else runs.
            if (AuthWorkflows.HandleSSOForCloudWorkflow() == false)
            {
                return;
            }

            // The not-a-subscriber window appears only when all three checks fail: not on
            // subscription, the VisibleFilterService check false, and the
            // SkipSubscriptionCheckInAddins debug mode off. Any one of them passing leads to the
            // content dialog instead.
            if (!Autodesk.Revit.ApplicationServices.Application.IsOnSubscription()
                && !UIFrameworkServices.VisibleFilterService.usingSkedpk39x2JDkngdnfll()
                && !Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("SkipSubscriptionCheckInAddins"))
            {
                // The notice needs the UIApplication's main window handle as its parent; a sender
                // of any other type is logged and the command ends.
                var uiapp = sender as UIApplication;
                if (uiapp == null)
                {
                    HostApp.Instance.logJournalComment("LoadAutodeskFamily: Invalid application pointer");
                    return;
                }

                var info = new NotASubscriberInfo();
                info.Title = ResourceMain.ContentBrowserWindowTitle;
                info.SubscriptionContent = ResourceMain.ContentBrowserSubscriptionContent;
                info.SubscriptionMessage = ResourceMain.ContentBrowserSubscriptionMessage;
                info.HelpText = ResourceMain.ContentBrowserHelp;
                info.HelpLink = "HID_REVIT_CONTENT_DOWNLOAD";
                info.IsContextualHelp = true;
                ShowNotASubscriber(uiapp, info);
            }
            else
            {
                var uiapp = sender as UIApplication;
                ShowContentDialog(uiapp, out bool executeLoad, out string downloadFolder, out string contentData);
                // The download folder takes precedence: if the page downloaded files, they are
                // loaded from disk; otherwise non-empty content data is handed to the downloader.
                // With ExecuteLoad false, or both values empty, nothing is loaded.
                if (executeLoad)
                {
                    if (string.IsNullOrEmpty(downloadFolder) == false)
                    {
                        loadAllFamilies(m_uiApp.ControlledApplication, e.ActiveDocument, downloadFolder);
                    }
                    else if (string.IsNullOrEmpty(contentData) == false)
                    {
                        downAndLoad(m_uiApp.ControlledApplication, e.ActiveDocument, contentData);
                    }
                }
            }
        }

        // The windows are made in methods of their own, so that the command runs up to them where WPF can't load.
        private static void ShowNotASubscriber(UIApplication uiapp, NotASubscriberInfo info)
        {
            var note = new NotASubscriberWindow(uiapp.MainWindowHandle, info);
            note.ShowDialog();
        }

        /// <summary>
        /// Publishes the dialog through HostApp.MainWindow with a Unix-millisecond start time
        /// before showing it modally; the dialog's Closing handler sets MainWindow back to null.
        /// The three out values are read only after ShowDialog returns.
        /// </summary>
        private static void ShowContentDialog(UIApplication uiapp, out bool executeLoad, out string downloadFolder, out string contentData)
        {
            var dialog = new ContentDeliveryUI.ContentDeliveryDialog(uiapp);
            HostApp.Instance.MainWindow = dialog;
            HostApp.Instance.StartupTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            dialog.ShowDialog();
            executeLoad = dialog.ExecuteLoad;
            downloadFolder = dialog.DownloadFolder;
            contentData = dialog.ContentData;
        }

        /// <summary>
        /// Downloads the content described by contentData to a file, reports timing and outcome to
        /// analytics, then loads the family and deletes the folder the download went into.
        /// </summary>
        private void downAndLoad(ControlledApplication ctrlApp, Document document, string contentData)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            string filepath = "";
            string errMessage = "";
            bool result = ContentDeliveryBase.Loader.DownloadAllContent(ctrlApp, contentData, ref filepath, ref errMessage);

            stopwatch.Stop();

            // Sent whether or not the download succeeded; Time is elapsed milliseconds such as
            // "1520", and Success is the bool text "True" or "False".
            Dictionary<String, String> attributes = new Dictionary<String, String>()
            {
                { "FCS.Family.Download.Time", stopwatch.ElapsedMilliseconds.ToString() },
                { "FCS.Family.Download.Description", errMessage },
                { "FCS.Family.Download.Success", result.ToString() }
            };
            ContentDeliveryAnalytics.Instance.collectADPData(attributes);

            // On failure the user sees a task dialog, and nothing is loaded or deleted.
            if (result == false)
            {
                var dialog = new Autodesk.Revit.UI.TaskDialog(ResourceMain.ContentBrowserWindowTitle);
                dialog.TitleAutoPrefix = false;
                dialog.MainContent = ResourceMain.ContentBrowserFailedDownload;
                dialog.Show();
                return;
            }

            result = ContentDeliveryBase.Loader.LoadFamily(document,filepath);

            // The whole folder holding the downloaded file is removed after the load attempt,
            // whatever its result.
            ContentDeliveryBase.Loader.DeleteDownloadedContent(Path.GetDirectoryName(filepath));
        }

        private void loadAllFamilies(ControlledApplication ctrlApp, Document document, string downloadFolder)
        {
            // Loads every family found in the folder the dialog downloaded into, then removes that
            // folder.
            ContentDeliveryBase.Loader.loadFamiliesInFolder(document, downloadFolder);
            ContentDeliveryBase.Loader.DeleteDownloadedContent(downloadFolder);
        }

        private void LoadCloudCanExecute(object sender, CanExecuteEventArgs e)
        {
            Autodesk.Revit.DB.Document document = e.ActiveDocument;

            // With no active document the command is disabled; otherwise the document itself
            // decides through Family.CanLoadFamilies.
            if (document == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = Family.CanLoadFamilies(document);
        }

        /// <summary>
        /// Nothing is released here; the command binding and event handlers stay as registered.
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            return Result.Succeeded;
        }
    }
}
