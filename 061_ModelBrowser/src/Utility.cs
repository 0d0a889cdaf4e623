using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.DocumentManagement;
using Autodesk.Revit.CloudWorksharing.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI;
using ModelBrowser.Properties;
using Newtonsoft.Json;
using UIFramework;
using UIFrameworkServices;
using UserInterfaceUtility;
using Autodesk.Revit.Config.Client;

namespace ModelBrowser
{
    /// <summary>
    /// Serializable snapshot of the running product's identity; the JsonProperty attributes fix the
    /// camelCase keys used in JSON, whatever the C# property names.
    /// </summary>
    public class RevitProductInfo
    {
        [JsonProperty("productVersion")] public string ProductVersion { get; set; }
        /// <summary>
        /// StringEnumConverter writes ProductType as its enum member name instead of its number,
        /// and reads the name back.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty("productType")] public ProductType ProductType { get; set; }
        [JsonProperty("language")] public string Language { get; set; }
        [JsonProperty("productSubVersion")] public string ProductSubVersion { get; set; }
        [JsonProperty("isPreviewRelease")] public bool IsPreviewRelease { get; set; }

        /// <summary>
        /// Parameterless constructor lets Json.NET create an empty instance and fill the properties
        /// from the JSON keys.
        /// </summary>
        public RevitProductInfo() { }

        /// <summary>
        /// Fills every property from the given ControlledApplication.
        /// </summary>
        public RevitProductInfo(ControlledApplication application)
        {
            ProductType = application.Product;
            ProductVersion = application.VersionNumber;
            // The language enum's name string is passed through LocaleHelper.convertLanguage and
            // only its return value is stored, so Language holds the converted form rather than
            // the raw enum name.
            Language = UserInterfaceUtility.Framework.Locale.LocaleHelper.convertLanguage(application.Language.ToString());
            ProductSubVersion = application.SubVersionNumber;
            // Unlike the other properties, this reads a static flag on Application, so it does not
            // depend on the argument passed in.
            IsPreviewRelease = Autodesk.Revit.ApplicationServices.Application.IsPreviewRelease();
        }
    }

    /// <summary>
    /// Plain record of one cloud model entry; the properties are lower-case and carry no
    /// JsonProperty attributes, so a serializer using default naming emits them exactly as written.
    /// </summary>
    public class JournalItem
    {
        public string projectGuid { get; set; }
        public string modelGuid { get; set; }
        public string id { get; set; }
        public string displayName { get; set; }
        public string region { get; set; }
        public string modelVersion { get; set; }
        /// <summary>
        /// Mind the argument order: id comes first, ahead of projectGuid and modelGuid, and the
        /// last parameter modelVer fills modelVersion. All six are strings, so arguments passed in
        /// the wrong slot still compile.
        /// </summary>
        public JournalItem(string id, string projectGuid, string modelGuid, string displayName, string region, string modelVer)
        {
            this.projectGuid = projectGuid;
            this.modelGuid = modelGuid;
            this.id = id;
            this.displayName = displayName;
            this.region = region;
            this.modelVersion = modelVer;
        }
    }

    /// <summary>
    /// Instance helper over three injected services; isFedRampEnabled is its only mutable state,
    /// and only IsFederalEnvironment sets it.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Help link given to NoEntitlementWindow in every branch where hasBIM360Entitlement is
        /// false.
        /// </summary>
        private const string urlHowDoIAccessBIM360 = "https://help.vendor.example/view/DOCS/ENU/?guid=About_Docs";
        /// <summary>
        /// GetC4RStackType applies this with a plain StartsWith, so any host whose text begins with
        /// these three characters counts as local, not only dotted numeric hosts.
        /// </summary>
        private const string c4rLocalStackIPSegmentString = "192";
        /// <summary>
        /// Compared against the whole host, ignoring case; a host that merely contains this word
        /// does not match.
        /// </summary>
        private const string c4rLocalStackLocalhostString = "localhost";

        /// <summary>
        /// Stays null until IsFederalEnvironment settles a value; left null when the web-service
        /// instance is missing, so a later call tries again.
        /// </summary>
        private bool? isFedRampEnabled;

        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;

        private readonly IRcmEntitlementAccessor _rcmEntitlementAccessor;
        private readonly ICloudWorksharingDataOperationsUiService _cloudWorksharingDataOperationsUiService;

        /// <summary>
        /// Raw integers cast to WorksetConfigurationOption in OpenModel for the editable-worksets
        /// and specify-worksets actions.
        /// </summary>
        const int OpenEditableWorksets = 3;
        const int SpecifyWorksets = 4;

        /// <summary>
        /// Appended by GetVersionFileName to every version file name it builds.
        /// </summary>
        public const string sRvtExtension = ".rvt";
        public const string sRvtFamilyExtension = ".rfa";

        /// <summary>
        /// Each dependency goes through Check.IsNotNull with its parameter name before being
        /// stored; the fields are readonly, so they stay fixed for the life of the instance.
        /// </summary>
        public Utility(ICloudConfigurationProvider cloudConfigurationProvider,
            IRcmEntitlementAccessor rcmEntitlementAccessor,
            ICloudWorksharingDataOperationsUiService cloudWorksharingDataOperationsUiService)
        {
            Check.IsNotNull<ICloudConfigurationProvider>(cloudConfigurationProvider, "cloudConfigurationProvider");
            Check.IsNotNull<IRcmEntitlementAccessor>(rcmEntitlementAccessor, "rcmEntitlementAccessor");
            Check.IsNotNull<ICloudWorksharingDataOperationsUiService>(cloudWorksharingDataOperationsUiService,
                "cloudWorksharingDataOperationsUiService");

            _cloudConfigurationProvider = cloudConfigurationProvider;
            _rcmEntitlementAccessor = rcmEntitlementAccessor;
            _cloudWorksharingDataOperationsUiService = cloudWorksharingDataOperationsUiService;
        }
        /// <summary>
        /// Read from the provider on every access; nothing is cached here.
        /// </summary>
        public string DefaultRegion
        {
            get => _cloudConfigurationProvider.DefaultRegion;
        }

        public int ModelHistoryPageSize
        {
            // Blocks the calling thread until the provider's task completes. A faulted task
            // surfaces from Result as an AggregateException, and nothing here catches it.
            get => _cloudConfigurationProvider.GetModelHistoryPageSizeAsync().Result;
        }

        /// <summary>
        /// Use this to get the original full path of running Assembly. 
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyFolder()
        {
            // Location is a plain file path; UriBuilder turns it into a URI whose Path is
            // percent-escaped, so UnescapeDataString turns sequences such as %20 back into spaces
            // before the folder is taken.
            var path = Uri.UnescapeDataString(new System.UriBuilder(Assembly.GetExecutingAssembly().Location).Path);
            // GetDirectoryName drops the assembly file name, leaving the folder that holds it.
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Sorts the management service host of the default region into a C4RStackType; prod is
        /// both the starting value and the fallback.
        /// </summary>
        public C4RStackType GetC4RStackType()
        {
            var result = C4RStackType.prod;

            try
            {
                // The null-conditional covers a null endpoint, and a null or empty host leaves
                // result at prod. Faults in the lookup come out of Result and land in the catch
                // below.
                var endpoint = _cloudConfigurationProvider.GetServiceEndpointAsync(_cloudConfigurationProvider.DefaultRegion, _cloudConfigurationProvider.ManagementServiceName)
                    .Result?.Host;
                if (!string.IsNullOrEmpty(endpoint))
                {
                    // Order matters: staging is tested before dev, so a host containing both words
                    // is stg. A host containing "dev" anywhere, even inside a longer word such as
                    // "devices", becomes dev.
                    if (endpoint.ToLower().Contains("staging"))
                    {
                        result = C4RStackType.stg;
                    }
                    else if (endpoint.ToLower().Contains("dev"))
                    {
                        result = C4RStackType.dev;
                    }
                    else if (String.Compare(endpoint, c4rLocalStackLocalhostString, StringComparison.OrdinalIgnoreCase) == 0 || endpoint.StartsWith(c4rLocalStackIPSegmentString))
                    {
                        // Reached only when neither word appears. A host of "localhost" in any
                        // case, or one beginning with "192", gives local; every other host stays
                        // prod.
                        result = C4RStackType.local;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including an AggregateException from Result, yields prod instead
                // of propagating.
                result = C4RStackType.prod;
            }

            return result;
        }        

        /// <summary>
        /// Gatekeeper for the save-as-cloud command. It returns true only when no branch below
        /// shows a dialog, and each blocking branch shows one modal window and returns false.
        /// Workshared documents skip the subscription check and are tested against the worksharing
        /// entitlement instead of the cloud model one.
        /// </summary>
        internal bool HandleSubAndEntilementForSaveasCloudModelCommand(
            IntPtr revitMainWindowHandler,
            ProductType productType,
            bool isWorkshared,
            bool isOnSubscription,
            bool hasBIM360Entitlement)
        {
            try
            {
                // Check for Subscription and block non-subscribers for standard Revit
                if (!isWorkshared && !isOnSubscription &&
                    !Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("SkipSubscriptionCheckInAddins"))
                {
                    // Reached only for non-workshared documents of non-subscribers, unless the
                    // debug mode SkipSubscriptionCheckInAddins is set; the entitlement checks
                    // below are then never run.
                    var info = new UserInterfaceUtility.Framework.Auth.NotASubscriberInfo();
                    info.Title = Resources.String_Revit_SaveAsCloudModelDialogTitle;
                    info.SubscriptionContent = Resources.String_Revit_SaveAsCloudModelSwitchToSubscription;
                    info.SubscriptionMessage = Resources.String_Revit_SaveAsCloudModelSwitchToSubscriptionInfo;
                    info.HelpText = Resources.String_Revit_SaveAsCloudModelSwitchToSubscriptionHelp;
                    info.HelpLink = "https://knowledge.vendor.example/customer-service/account-management/move-to-subscription";
                    var window = new UserInterfaceUtility.Framework.Auth.NotASubscriberWindow(revitMainWindowHandler,
                        info);
                    window.ShowDialog();
                    return false;
                }

                // standard Revit
                if (!isWorkshared)
                {
                    // Passes allowThrow as true; anything thrown here lands in the outer catch,
                    // which shows a failure dialog and returns false.
                    var hasCMFREntitlement = HasCloudModelEntitlement(true);
                    // Given to the window as the action behind its first help entry; it launches a
                    // contextual help topic rather than opening a link.
                    var contactAdmin = new Action(() =>
                    {
                        var hc = new ContextualHelp(ContextualHelpType.ContextId, "HID_ACCESS_REVIT_CLOUD_MODEL");
                        hc.Launch();
                    });
                    // no CMFR and no BIM360
                    if (!hasCMFREntitlement && !hasBIM360Entitlement)
                    {
                        // With both entitlements missing, the window gets two help entries: the
                        // contactAdmin action and the urlHowDoIAccessBIM360 link.
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_CMFRAndBIM360,
                            Resources.String_NoEntitleMsg_ContactAccountAdmin,
                            Resources.String_HowDoIAccessCMforRevit,
                            contactAdmin,
                            Resources.String_HowDoIAccessBIM360,
                            urlHowDoIAccessBIM360);
                        window.ShowDialog();
                        return false;
                    }
                    // CMFR but no BIM360
                    else if (hasCMFREntitlement && !hasBIM360Entitlement)
                    {
                        // Only hasBIM360Entitlement is missing, so only the link entry is passed.
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_BIM360,
                            Resources.String_NoEntitleMsg_ContactBIM360Admin,
                            Resources.String_HowDoIAccessBIM360,
                            urlHowDoIAccessBIM360);
                        window.ShowDialog();
                        return false;
                    }
                    // BIM360 but no CMFR
                    else if (!hasCMFREntitlement && hasBIM360Entitlement)
                    {
                        // Only the cloud model entitlement is missing, so only the contactAdmin
                        // action is passed. When both flags are true none of these branches runs,
                        // and control reaches return true.
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_CMFR,
                            Resources.String_NoEntitleMsg_ContactAccountAdmin,
                            Resources.String_HowDoIAccessCMforRevit,
                            contactAdmin);
                        window.ShowDialog();
                        return false;
                    }
                }
                // Revit + C4R
                else
                {
                    // Same pattern as the non-workshared branch, but it checks the worksharing
                    // entitlement with allowThrow true and opens a different help topic in
                    // contactAdmin.
                    bool hasRevitCloudWorksharingEntitlement = HasWorksharedCloudModelEntitlement(true);

                    var contactAdmin = new Action(() =>
                    {
                        var hc = new ContextualHelp(ContextualHelpType.ContextId, "HID_HOWTO_ACCESS_RCW");
                        hc.Launch();
                    });

                    // Covers four combinations: neither entitlement, only worksharing, only
                    // hasBIM360Entitlement, or both; the last falls through to return true.
                    if (!hasRevitCloudWorksharingEntitlement && !hasBIM360Entitlement)
                    {
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_C4RAndBIM360,
                            Resources.String_NoEntitleMsg_ContactAdmin,
                            Resources.String_HowDoIAccessRevitCloudWorksharing,
                            contactAdmin,
                            Resources.String_HowDoIAccessBIM360,
                            urlHowDoIAccessBIM360);
                        window.ShowDialog();
                        return false;
                    }
                    // C4R but no BIM360
                    else if (hasRevitCloudWorksharingEntitlement && !hasBIM360Entitlement)
                    {
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_BIM360,
                            Resources.String_NoEntitleMsg_ContactBIM360Admin,
                            Resources.String_HowDoIAccessBIM360,
                            urlHowDoIAccessBIM360);
                        window.ShowDialog();
                        return false;
                    }
                    // BIM360 but no C4R
                    else if (!hasRevitCloudWorksharingEntitlement && hasBIM360Entitlement)
                    {
                        var window = new NoEntitlementWindow(
                            revitMainWindowHandler,
                            Resources.String_Revit_SaveAsCloudModelDialogTitle,
                            Resources.String_NoEntitleContent_C4R,
                            Resources.String_NoEntitleMsg_ContactAccountAdmin,
                            Resources.String_HowDoIAccessRevitCloudWorksharing,
                            contactAdmin);
                        window.ShowDialog();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Built up front but shown only when a network is available; otherwise the
                // no-internet window takes its place. TitleAutoPrefix false keeps the title
                // exactly as given.
                var taskDialog = new TaskDialog(Resources.String_Revit_FailedToSaveAsCloudModelTitle)
                {
                    TitleAutoPrefix = false
                };
                // The network check runs after the failure, so while offline any exception is
                // reported as a missing connection, whatever its cause.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    var noInternetConnection = new UserInterfaceUtility.Framework.Auth.NoInternetConnectionWindow(revitMainWindowHandler,
                        Resources.String_Revit_SaveAsCloudModelDialogTitle);
                    noInternetConnection.ShowDialog();
                }
                else
                {
                    // An HttpResponseException gets the no-access message and the whole exception
                    // in the journal; any other exception gets a generic message.
                    if (ex is HttpResponseException httpResponseException)
                    {
                        JournalService.outputComment("HttpResponseException in HandleSubAndEntilementForSaveasCloudModelCommand : " + httpResponseException);
                        taskDialog.MainInstruction = Resources.String_Revit_NoAccessToProjectMessage;
                        taskDialog.Show();
                    }
                    else
                    {
                        // Logs only the inner exception's message; when there is no inner
                        // exception the null-conditional yields null and the line ends after the
                        // colon.
                        JournalService.outputComment("Escaped exception in HandleSubAndEntilementForSaveasCloudModelCommand : " + ex.InnerException?.Message);
                        taskDialog.MainInstruction = Resources.String_Revit_OperationCouldNotBeCompletedMainInstruction;
                        taskDialog.Show();
                    }
                }
                // Every exception path returns false, so a caller never proceeds after a failure
                // here.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Routes an action string to one way of opening revitFileInfo. Audit actions ask first,
        /// workset actions set openOptions and continue, and previous-version actions open the
        /// chosen version and return. Any other action opens the current cloud model when both
        /// GUIDs are present, or a local recent file otherwise; an unrecognised action takes that
        /// last path with default options.
        /// </summary>
        public void OpenModel(UIApplication revitApp, string action, RevitFileInfo revitFileInfo)
        {
            try
            {
                // Open document in case of local/BIM360 files.
                var openOptions = new OpenOptions();
                // Set before any branch, so it applies to every action that uses openOptions.
                openOptions.OpenForeignOption = OpenForeignOption.Open;

                if (action == "openAndAudit" || action == "openAndAuditPreviousCloudVersion")
                {
                    var dialog = new TaskDialog(Resources.String_Revit_AuditWarningTitle)
                    {
                        TitleAutoPrefix = false,
                        MainInstruction = Resources.String_Revit_AuditWarningMessage,
                        CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No
                    };
                    var dialogResult = dialog.Show();

                    // Only Yes continues; No, Cancel and closing the window all abandon the open
                    // with no further message.
                    if (dialogResult == TaskDialogResult.Cancel ||
                        dialogResult == TaskDialogResult.No ||
                        dialogResult == TaskDialogResult.Close)
                    {
                        return;
                    }

                    // For "openAndAuditPreviousCloudVersion" the audit flag carries into the
                    // versioned open below. Plain "openAndAudit" matches none of the following
                    // branches and goes on to the GUID check.
                    openOptions.Audit = true;
                }

                // These branches form one if-else chain with the previous-version branch, so a
                // workset action never opens a previous version.
                if (action == "openWithAllWorksets")
                {
                    WorksetConfiguration openConfig = new WorksetConfiguration(WorksetConfigurationOption.OpenAllWorksets);
                    openOptions.SetOpenWorksetsConfiguration(openConfig);
                }
                else if (action == "openWithEditableWorksets")
                {
                    // The constants are cast directly to the enum, so the value sent depends only
                    // on OpenEditableWorksets and SpecifyWorksets above.
                    WorksetConfiguration openConfig = new WorksetConfiguration((WorksetConfigurationOption) OpenEditableWorksets);
                    openOptions.SetOpenWorksetsConfiguration(openConfig);
                }
                else if (action == "openWithSpecifyWorksets")
                {
                    WorksetConfiguration openConfig = new WorksetConfiguration((WorksetConfigurationOption) SpecifyWorksets);
                    openOptions.SetOpenWorksetsConfiguration(openConfig);
                }
                else if (action == "openPreviousCloudVersion" || action == "openAndAuditPreviousCloudVersion")
                {
                    // A false return from the SSO workflow ends the method quietly; nothing is
                    // journaled or opened.
                    if (!UserInterfaceUtility.Framework.Auth.AuthWorkflows.HandleSSOForCloudWorkflow())
                        return;

                    var openPreviousBuild = new StringBuilder();
                    openPreviousBuild.Append(string.Format("Open Cloud Model Method: {0}, ", action));
                    openPreviousBuild.Append(string.Format("Region: {0}, ", revitFileInfo.Region));
                    openPreviousBuild.Append(string.Format("Model Guid: {0}, ", revitFileInfo.ModelGuid));
                    openPreviousBuild.Append(string.Format("Project Guid: {0}.", revitFileInfo.ProjectGuid));
                    openPreviousBuild.Append(string.Format("Model Version: {0}.", revitFileInfo.ModelVersion));
                    // Writes one journal line naming the action, region, both GUIDs and the model
                    // version before the open is attempted.
                    revitApp.Application.WriteJournalComment(openPreviousBuild.ToString(), true);

                    // The TryParse results are ignored; a string that does not parse leaves
                    // Guid.Empty, and that value is what the service receives.
                    Guid.TryParse(revitFileInfo.ProjectGuid, out Guid projectGuid);
                    Guid.TryParse(revitFileInfo.ModelGuid, out Guid modelGuid);

                    _cloudWorksharingDataOperationsUiService.OpenModelAtVerison(
                        revitFileInfo.Region,
                        projectGuid,
                        modelGuid,
                        revitFileInfo.ModelType,
                        revitFileInfo.DisplayVersion,
                        revitFileInfo.DisplayName,
                        revitFileInfo.DisplayTime,
                        revitFileInfo.DisplayVersion,
                        openOptions);
                    // Analytics records the action only after OpenModelAtVerison returns without
                    // throwing; a throw goes to the outer catch instead.
                    ModelBrowserAdpAnalytics.Instance.collectOpenCloudModelData(action);
                    return;
                }

                // The cloud path needs both GUID strings to be non-empty; an entry with only one
                // of them falls to the local path and is opened by Id.
                if (!string.IsNullOrEmpty(revitFileInfo.ModelGuid) && !string.IsNullOrEmpty(revitFileInfo.ProjectGuid))
                {
                    if (!UserInterfaceUtility.Framework.Auth.AuthWorkflows.HandleSSOForCloudWorkflow())
                        return;

                    var openBuild = new StringBuilder();
                    openBuild.Append(string.Format("Open Cloud Model Method: {0}, ", action));
                    openBuild.Append(string.Format("Region: {0}, ", revitFileInfo.Region));
                    openBuild.Append(string.Format("Model Guid: {0}, ", revitFileInfo.ModelGuid));
                    openBuild.Append(string.Format("Project Guid: {0}.", revitFileInfo.ProjectGuid));
                    revitApp.Application.WriteJournalComment(openBuild.ToString(), true);

                    Guid.TryParse(revitFileInfo.ProjectGuid, out Guid projectGuid);
                    Guid.TryParse(revitFileInfo.ModelGuid, out Guid modelGuid);

                    // openOptions carries any audit or workset choice made above.
                    _cloudWorksharingDataOperationsUiService.OpenModel(
                        revitFileInfo.Region,
                        projectGuid,
                        modelGuid,
                        revitFileInfo.ModelType,
                        revitFileInfo.DisplayName,
                        openOptions);

                    ModelBrowserAdpAnalytics.Instance.collectOpenCloudModelData(action);
                }
                else
                {
                    // The local path treats Id as a user-visible path and does not pass
                    // openOptions, so audit and workset choices made above never reach it.
                    var pathName = revitFileInfo.Id;
                    try
                    {
                        var mp = ModelPathUtils.ConvertUserVisiblePathToModelPath(pathName);
                        revitApp.OpenRecentFileOnRevitHome(mp);
                    }
                    catch (Exception ex)
                    {
                        // Local-open failures go to NonCloudModelExceptionsHandler together with
                        // the path, not to the generic dialog of the outer catch.
                        NonCloudModelExceptionsHandler.handleExceptions(ex, pathName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including one from the cloud service calls, shows the
                // exception message in a plain dialog; nothing is rethrown.
                TaskDialog.Show("Revit", ex.Message);
            }
        }

        /// <summary>
        /// True only when a web-service instance exists, is logged in and its login has not
        /// expired; a null instance gives false.
        /// </summary>
        internal bool IsLoginValid()
        {
            bool isLoginValid = false;
            AdWebServicesBase modelBrowserWebService = AdWebServicesBase.GetInstance();
            // Current login should be valid and login not be expired
            if (modelBrowserWebService != null)
            {
                isLoginValid = modelBrowserWebService.IsLoggedIn() && !modelBrowserWebService.IsLoginExpired();
            }

            return isLoginValid;
        }

        /// <summary>
        /// Fetches the server afresh on each call; both Has...Entitlement methods below go through
        /// it every time.
        /// </summary>
        internal IEntitlementExternalServer GetEntitlementExternalServer()
        {
            return EntitlementExternalServiceUtils.GetEntitlementExternalServer();
        }

        /// <summary>
        /// allowThrow defaults to false; HandleSubAndEntilementForSaveasCloudModelCommand passes
        /// true.
        /// </summary>
        internal bool HasWorksharedCloudModelEntitlement(bool allowThrow = false)
        {
            return (GetEntitlementExternalServer().HasWorksharedCloudModelEntitlement(allowThrow));
        }

        internal bool HasCloudModelEntitlement(bool allowThrow = false)
        {
            return (GetEntitlementExternalServer().HasCloudModelEntitlement(allowThrow));
        }

        /// <summary>
        /// Check whether user has sufficient authorization
        /// </summary>
        public async void CheckUserAuthorization()
        {
            // Starts at None, so an invalid login and a failed fetch both announce None.
            Entitlements entitlements = Entitlements.None;

            // We only check entitlement when there is a valid login
            // If user invalid login, then they are not entitled for using Revit cloud collaboration at all
            if (IsLoginValid())
            {
                try
                {
                    // With ConfigureAwait(false), the rest of the method, including DispatchEvent,
                    // may resume on a thread-pool thread rather than the caller's context. When
                    // the login is invalid nothing is awaited, and everything runs on the calling
                    // thread.
                    entitlements = await _rcmEntitlementAccessor.GetEntitlementsAsync().ConfigureAwait(false);
                    JournalService.outputComment($"Utility.CheckUserAuthorization: The entitlement is {entitlements.ToString()}");
                }
                catch (Exception e)
                {
                    // Errors are only journaled. Because the method is async void the caller gets
                    // nothing back, so the event below is the only outcome.
                    JournalService.outputComment($"Utility.CheckUserAuthorization: {e.Message}");
                }
            }

            // Dispatched on every call, exactly once, with the entitlement flags cast to int.
            EventDispatcher.Instance.DispatchEvent("EntitlementChanged", (int) entitlements);
        }

        public string getC4RGatewayUrl()
        {
            var returnUrl = string.Empty;
            try
            {
                // Looks up the gateway service of the default region; Result blocks, and a fault
                // lands in the catch.
                var endpt = _cloudConfigurationProvider.GetServiceEndpointAsync(_cloudConfigurationProvider.DefaultRegion,
                    _cloudConfigurationProvider.GatewayServiceName).Result;
                if (endpt != null)
                {
                    // Like the per-region maps, the port is appended only when the endpoint has
                    // one. Any failure, or a null endpoint, returns an empty string.
                    return endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                }
            }
            catch (Exception)
            {
                returnUrl = string.Empty;
            }

            return returnUrl;
        }

        /// <summary>
        /// Mirrors getC4RGatewayUrl, but for the versioning service name.
        /// </summary>
        public string getC4RVersioningUrl()
        {
            var returnUrl = string.Empty;
            try
            {
                // This reads the versioning service of the default region.
                var endpt = _cloudConfigurationProvider
                    .GetServiceEndpointAsync(_cloudConfigurationProvider.DefaultRegion, _cloudConfigurationProvider.VersioningServiceName)
                    .Result;
                if (endpt != null)
                {
                    // Example: scheme "https", host "vs" and port 8443 join as the scheme, "://",
                    // the host, then ":8443"; with a port of -1 the colon and port are left off.
                    return endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                }
            }
            catch (Exception)
            {
                returnUrl = string.Empty;
            }

            return returnUrl;
        }

        /// <summary>
        /// Get C4R Gateway Url Map for all regions
        /// </summary>
        public IDictionary<string, string> getC4RGatewayUrlPerRegionMap()
        {
            var urlMap = new Dictionary<string, string>();
            try
            {
                //Get Gateway Service endpoint from AP SDK CloudConfiguration interface
                IEnumerable<Geomap> regions = _cloudConfigurationProvider.GetRevitConfigurationAsync()
                    .Result.Rcm.Geomap;

                foreach (var region in regions)
                {
                    // One blocking lookup per region, run one after another.
                    var endpt = _cloudConfigurationProvider.GetServiceEndpointAsync(region.Name, _cloudConfigurationProvider.GatewayServiceName).Result;
                    var url = endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                    // Add throws on a repeated region name. That, a null endpoint or any failed
                    // lookup ends the loop, and the map keeps only the regions added before it.
                    urlMap.Add(region.Name, url);
                }
            }
            catch (Exception e)
            {
                // The failure is journaled and the partial map is returned instead of an error.
                JournalService.outputComment("Failed to getC4RGatewayUrlPerRegionMap: " + e.Message);
            }

            return urlMap;
        }

        /// <summary>
        /// Memoizes whether the web-service environment is FedStaging; it is true only for that
        /// environment.
        /// </summary>
        internal bool IsFederalEnvironment()
        {
            if (isFedRampEnabled.HasValue)
            {
                return isFedRampEnabled.Value;
            }

            try
            {
                AdWebServicesBase modelBrowserWebService = AdWebServicesBase.GetInstance();
                if (modelBrowserWebService != null)
                {
                    // Left null when GetInstance returns null, so the value is computed again on
                    // the next call while this call returns false.
                    isFedRampEnabled = modelBrowserWebService.Environment == AdWebServicesEnvironment.FedStaging;
                }
            }
            catch (Exception ex)
            {
                // A failure is cached as false for the life of this instance.
                isFedRampEnabled = false;
                JournalService.outputComment($"IsFederalEnvironment failed due to {ex.Message}");
            }

            return isFedRampEnabled.GetValueOrDefault();
        }

        /// <summary>
        /// Builds a file name for one version. For example, DisplayName "Tower.rvt" with
        /// DisplayVersion "5" gives "Tower_version_5_", then the time stamp, then ".rvt".
        /// </summary>
        private string GetVersionFileName(RevitFileInfo rvtFileInfo)
        {
            var withoutExt = Path.GetFileNameWithoutExtension(rvtFileInfo.DisplayName);
            // DateTime.Parse uses the current culture and throws on text it cannot read; nothing
            // here catches that.
            var cretime = DateTime.Parse(rvtFileInfo.DisplayTime);
            // Format "dMMMyyy_HHmm" gives the day without a leading zero, the abbreviated month
            // name in the current culture, the year, an underscore, then the 24-hour hour and
            // minutes.
            return String.Format("{0}_version_{1}_{2}{3}", withoutExt, rvtFileInfo.DisplayVersion, cretime.ToString("dMMMyyy_HHmm"), sRvtExtension);
        }

        public IDictionary<string, string> getC4RVersioningUrlPerRegionMap()
        {
            var urlMap = new Dictionary<string, string>();
            try
            {
                //Get Versioning Service endpoint from AP SDK CloudConfiguration interface
                IEnumerable<Geomap> regions = _cloudConfigurationProvider.GetRevitConfigurationAsync()
                    .Result.Rcm.Geomap;

                // Same loop as the gateway map, but using VersioningServiceName; a repeated region
                // or a failed lookup leaves a partial map.
                foreach (var region in regions)
                {
                    var endpt = _cloudConfigurationProvider.GetServiceEndpointAsync(region.Name, _cloudConfigurationProvider.VersioningServiceName).Result;
                    var url = endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                    urlMap.Add(region.Name,url);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to getC4RVersioningUrlPerRegionMap: " + e.Message);
            }

            return urlMap;
        }

        public IDictionary<string, string> getC4RModelUrlPerRegionMap()
        {
            var urlMap = new Dictionary<string, string>();
            try
            {
                //Get Model Service endpoint from AP SDK CloudConfiguration interface
                IEnumerable<Geomap> regions =_cloudConfigurationProvider.GetRevitConfigurationAsync()
                    .Result.Rcm.Geomap;

                // Same loop, using ModelServiceName; failures end it early in the same way.
                foreach (var region in regions)
                {
                    var endpt = _cloudConfigurationProvider.GetServiceEndpointAsync(region.Name, _cloudConfigurationProvider.ModelServiceName).Result;
                    var url = endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                    urlMap.Add(region.Name, url);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to getC4RModelUrlPerRegionMap: " + e.Message);
            }

            return urlMap;
        }

        public IDictionary<string, string> getDocsUrlPerRegionMap()
        {
            var urlMap = new Dictionary<string, string>();
            try
            {
                //Get Docs Service endpoint from AP SDK CloudConfiguration interface
                IEnumerable<Geomap> regions = _cloudConfigurationProvider.GetRevitConfigurationAsync()
                    .Result.Rcm.Geomap;

                // Same loop, using DocsServiceName; failures end it early in the same way.
                foreach (var region in regions)
                {
                    var endpt = _cloudConfigurationProvider.GetServiceEndpointAsync(region.Name, _cloudConfigurationProvider.DocsServiceName).Result;
                    var url = endpt.Port >= 0 ? endpt.Scheme + "://" + endpt.Host + ":" + endpt.Port : endpt.Scheme + "://" + endpt.Host;
                    urlMap.Add(region.Name, url);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to getDocsUrlPerRegionMap: " + e.Message);
            }

            return urlMap;
        }

        /// <summary>
        /// Blocks on the provider with no catch, so a failure reaches the caller wrapped in an
        /// AggregateException.
        /// </summary>
        public bool IsInsightEnabled()
        {
            return _cloudConfigurationProvider.GetIsInsightEnabledAsync().Result;
        }

        /// <summary>
        /// Unlike the C4R URL builders, this drops any port. A non-empty Path is appended after a
        /// slash, so host "ins" with path "api" gives the scheme, "://ins/api".
        /// </summary>
        private static string EndpointToString(UriFragment endpt)
        {
            if (!string.IsNullOrEmpty(endpt.Path))
                return $"{endpt.Scheme}://{endpt.Host}/{endpt.Path}";

            return $"{endpt.Scheme}://{endpt.Host}";
        }

        public string GetInsightUrl()
        {
            var result = string.Empty;
            try
            {
                // A null endpoint leaves result empty; a failure is journaled and also yields an
                // empty string.
                var endpoint = _cloudConfigurationProvider.GetInsightEndpointAsync().Result;
                if (endpoint != null)
                {
                    result = EndpointToString(endpoint);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to GetInsightUrl: " + e.Message);
            }

            return result;
        }

        public string GetInsighthealthUrl()
        {
            var result = string.Empty;
            try
            {
                // Same as GetInsightUrl, but for the health endpoint.
                var endpoint = _cloudConfigurationProvider.GetInsightHealthEndpointAsync().Result;
                if (endpoint != null)
                {
                    result = EndpointToString(endpoint);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to GetInsighthealthUrl: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Get list of urls that should be part of insight's csp whitelist to load content from.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetInsightSupportURLs()
        {
            // The empty array is returned when the list is null or the lookup fails.
            var result = new string[] { };
            try
            {
                var endpoints = _cloudConfigurationProvider.GetInsightSupportURLsAsync().Result;
                if (endpoints != null)
                {
                    // Null entries are dropped. The Select is deferred, so EndpointToString runs
                    // only when the caller enumerates the result, after this method and its try
                    // block have returned.
                    return endpoints.Where(ep => ep != null).Select(EndpointToString);
                }
            }
            catch (Exception e)
            {
                JournalService.outputComment("Failed to GetInsightSupportURLs: " + e.Message);
            }

            return result;
        }
    }
}
