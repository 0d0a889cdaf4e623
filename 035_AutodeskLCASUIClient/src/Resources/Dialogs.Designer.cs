namespace Autodesk.LCASUIClient.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Dialogs {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Dialogs() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.LCASUIClient.Resources.Dialogs", typeof(Dialogs).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call To Service Initiated.
        /// </summary>
        internal static string CallToServiceInitiatedMessage {
            get {
                return ResourceManager.GetString("CallToServiceInitiatedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes - Cancel Load Combinations Job.
        /// </summary>
        internal static string CancelLoadCombinationsJobConfirmation {
            get {
                return ResourceManager.GetString("CancelLoadCombinationsJobConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No - Leave it Running.
        /// </summary>
        internal static string CancelLoadCombinationsJobOption {
            get {
                return ResourceManager.GetString("CancelLoadCombinationsJobOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You&apos;re currently checking the job for the LCAS service. Would you like to cancel it?.
        /// </summary>
        internal static string CancelLoadCombinationsJobQuestion {
            get {
                return ResourceManager.GetString("CancelLoadCombinationsJobQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check Job.
        /// </summary>
        internal static string CheckJobRibbonTitle {
            get {
                return ResourceManager.GetString("CheckJobRibbonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please contact support at Help &gt; Send Feedback.
        /// </summary>
        internal static string ContactSupport {
            get {
                return ResourceManager.GetString("ContactSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string DownloadLoadCombinationsOption {
            get {
                return ResourceManager.GetString("DownloadLoadCombinationsOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No job was created for the call..
        /// </summary>
        internal static string ErrorCreatingLCASServiceJobMessage {
            get {
                return ResourceManager.GetString("ErrorCreatingLCASServiceJobMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error getting Load combinations from the UI Client. Kindly configure the UI Client server..
        /// </summary>
        internal static string ErrorGettingLoadCombinmationsFromUIClient {
            get {
                return ResourceManager.GetString("ErrorGettingLoadCombinmationsFromUIClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error getting the routine from LCAS.
        /// </summary>
        internal static string ErrorGettingTheRoutine {
            get {
                return ResourceManager.GetString("ErrorGettingTheRoutine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error getting the values from Api indent server.
        /// </summary>
        internal static string ErrorGettingValuesFromUIClient {
            get {
                return ResourceManager.GetString("ErrorGettingValuesFromUIClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error saving the load cases.
        /// </summary>
        internal static string ErrorSavingLoadCases {
            get {
                return ResourceManager.GetString("ErrorSavingLoadCases", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error in connection through third party service..
        /// </summary>
        internal static string GetTokenError {
            get {
                return ResourceManager.GetString("GetTokenError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Launch User Interface.
        /// </summary>
        internal static string LaunchUIRibbonTitle {
            get {
                return ResourceManager.GetString("LaunchUIRibbonTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS Response.
        /// </summary>
        internal static string LCAS_ResponseTitle {
            get {
                return ResourceManager.GetString("LCAS ResponseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS UI Client.
        /// </summary>
        internal static string LCAS_UI_ClientTitle {
            get {
                return ResourceManager.GetString("LCAS UI ClientTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS Call.
        /// </summary>
        internal static string LCASCallTitle {
            get {
                return ResourceManager.GetString("LCASCallTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The LCAS service routine is not accessible.
        /// </summary>
        internal static string LCASCerviceRoutineNotAccessible {
            get {
                return ResourceManager.GetString("LCASCerviceRoutineNotAccessible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS Response.
        /// </summary>
        internal static string LCASResponseTitle {
            get {
                return ResourceManager.GetString("LCASResponseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error invoking LCAS.
        /// </summary>
        internal static string LCASServiceCallError {
            get {
                return ResourceManager.GetString("LCASServiceCallError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The response back from LCAS is empty.
        /// </summary>
        internal static string LCASServiceNullResponse {
            get {
                return ResourceManager.GetString("LCASServiceNullResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error invoking the LCAS UI Client.
        /// </summary>
        internal static string LCASUIErrorMessage {
            get {
                return ResourceManager.GetString("LCASUIErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Service configuration process is not set..
        /// </summary>
        internal static string LCASUIServiceConfigurationNotSet {
            get {
                return ResourceManager.GetString("LCASUIServiceConfigurationNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pooling period is not set in Config settings..
        /// </summary>
        internal static string LCASUIServicePoolingPeriodNotSet {
            get {
                return ResourceManager.GetString("LCASUIServicePoolingPeriodNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS UI Invoke.
        /// </summary>
        internal static string LCASUITitle {
            get {
                return ResourceManager.GetString("LCASUITitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are load cases null in load combinations, the load cases for the selection of loads will be processed only.
        /// </summary>
        internal static string LoadCaseDoesntExistMessage {
            get {
                return ResourceManager.GetString("LoadCaseDoesntExistMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load case not found for load Combination.
        /// </summary>
        internal static string LoadCaseNotFoundForLoadCombination {
            get {
                return ResourceManager.GetString("LoadCaseNotFoundForLoadCombination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load cases are not set under the combination..
        /// </summary>
        internal static string LoadCasesAreNotSetUnderCombination {
            get {
                return ResourceManager.GetString("LoadCasesAreNotSetUnderCombination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load cases for (Performance-#Level) saved..
        /// </summary>
        internal static string LoadCasesSaved {
            get {
                return ResourceManager.GetString("LoadCasesSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save load Cases.
        /// </summary>
        internal static string LoadCasesUpdateTransactionName {
            get {
                return ResourceManager.GetString("LoadCasesUpdateTransactionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load combinations downloaded successfully.
        /// </summary>
        internal static string LoadCombinationsDownloadedMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsDownloadedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load combinations download link not set.
        /// </summary>
        internal static string LoadCombinationsDownloadLinkNotSet {
            get {
                return ResourceManager.GetString("LoadCombinationsDownloadLinkNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load combinations download path not set. Please set the path in the config..
        /// </summary>
        internal static string LoadCombinationsDownloadPathNotSet {
            get {
                return ResourceManager.GetString("LoadCombinationsDownloadPathNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Message.
        /// </summary>
        internal static string LoadCombinationsErrorMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please Check Job.
        /// </summary>
        internal static string LoadCombinationsInfoMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsInfoMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The job has beed canceled by the user..
        /// </summary>
        internal static string LoadCombinationsJobCanceledMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsJobCanceledMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The job has errored.
        /// </summary>
        internal static string LoadCombinationsJobFailedMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsJobFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Job in pending state..
        /// </summary>
        internal static string LoadCombinationsJobNotReadyMessage {
            get {
                return ResourceManager.GetString("LoadCombinationsJobNotReadyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Combinations are ready to download.
        /// </summary>
        internal static string LoadCombinationsReadyToDownload {
            get {
                return ResourceManager.GetString("LoadCombinationsReadyToDownload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS Load combinations Service.
        /// </summary>
        internal static string LoadCombinationsServiceTitle {
            get {
                return ResourceManager.GetString("LoadCombinationsServiceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load combinations.
        /// </summary>
        internal static string LoadCombinationsTitle {
            get {
                return ResourceManager.GetString("LoadCombinationsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Combinations Download.
        /// </summary>
        internal static string LoadCombinationsTransactionName {
            get {
                return ResourceManager.GetString("LoadCombinationsTransactionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load Combination Usages.
        /// </summary>
        internal static string LoadCombinationUsagesTransactionName {
            get {
                return ResourceManager.GetString("LoadCombinationUsagesTransactionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The call wasn&apos;t successful..
        /// </summary>
        internal static string NoLoadCombinationsCallWasMadeMessage {
            get {
                return ResourceManager.GetString("NoLoadCombinationsCallWasMadeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load case not found for the loads of selection..
        /// </summary>
        internal static string NoValidLoadCasesMessage {
            get {
                return ResourceManager.GetString("NoValidLoadCasesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &quot;A job for this call was checked for the status.
        /// </summary>
        internal static string ProgressStatus {
            get {
                return ResourceManager.GetString("ProgressStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Project is not set. Configure the LCAS client using its UI client..
        /// </summary>
        internal static string ProjectNotSet {
            get {
                return ResourceManager.GetString("ProjectNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A New Project Needs to be Set :.
        /// </summary>
        internal static string ProjectShouldBeSet {
            get {
                return ResourceManager.GetString("ProjectShouldBeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error getting response from the service..
        /// </summary>
        internal static string ServiceErrorResponseMessage {
            get {
                return ResourceManager.GetString("ServiceErrorResponseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LCAS service is busy now. Please try again later..
        /// </summary>
        internal static string ServiceIsBusyTryAgainLater {
            get {
                return ResourceManager.GetString("ServiceIsBusyTryAgainLater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create/Update Load Combinaion.
        /// </summary>
        internal static string TransactionCreateUpdateLoadCombination {
            get {
                return ResourceManager.GetString("TransactionCreateUpdateLoadCombination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Write LCAS UI Client Data.
        /// </summary>
        internal static string TransactionWriteLCASUIClientData {
            get {
                return ResourceManager.GetString("TransactionWriteLCASUIClientData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The output of the call is empty..
        /// </summary>
        internal static string UIClientReturnedNull {
            get {
                return ResourceManager.GetString("UIClientReturnedNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No user signed in to send the request.
        /// </summary>
        internal static string UserNotSignedIn {
            get {
                return ResourceManager.GetString("UserNotSignedIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Values Saved into the file.
        /// </summary>
        internal static string ValuesSaved {
            get {
                return ResourceManager.GetString("ValuesSaved", resourceCulture);
            }
        }
    }
}
