using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Autodesk.Revit.CloudWorksharing.UI.Properties;

/// <summary>
/// A strongly-typed resource class for looking up localized strings.
/// </summary>
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("Autodesk.Revit.CloudWorksharing.UI.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }
    }

    /// <summary>
    /// Overrides the current thread's UI culture for all resource lookups using this class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
        get { return resourceCulture; }
        set { resourceCulture = value; }
    }

    public static string A360ErrorMessage => ResourceManager.GetString("A360ErrorMessage", resourceCulture);
    public static string A360ErrorTitle => ResourceManager.GetString("A360ErrorTitle", resourceCulture);
    public static string A360NotAuthorizedMessage => ResourceManager.GetString("A360NotAuthorizedMessage", resourceCulture);
    public static string A360NotAuthorizedTitle => ResourceManager.GetString("A360NotAuthorizedTitle", resourceCulture);
    public static string A360ProjectHelpResourceId => ResourceManager.GetString("A360ProjectHelpResourceId", resourceCulture);
    public static string CollaborateCannotUseA360 => ResourceManager.GetString("CollaborateCannotUseA360", resourceCulture);
    public static string CollaborateEnabledWorksharing => ResourceManager.GetString("CollaborateEnabledWorksharing", resourceCulture);
    public static string CollaborateEnableWorksharingFailed => ResourceManager.GetString("CollaborateEnableWorksharingFailed", resourceCulture);
    public static string CollaborateEntitlementErrorId => ResourceManager.GetString("CollaborateEntitlementErrorId", resourceCulture);
    public static string CollaborateHelpResourceId => ResourceManager.GetString("CollaborateHelpResourceId", resourceCulture);
    public static string CollaborateHowToAccessCloudCollab => ResourceManager.GetString("CollaborateHowToAccessCloudCollab", resourceCulture);
    public static string CollaborateNoRevit360Access => ResourceManager.GetString("CollaborateNoRevit360Access", resourceCulture);
    public static string CollaborateVerifyAutodeskAccount => ResourceManager.GetString("CollaborateVerifyAutodeskAccount", resourceCulture);
    public static string CollaborateWindowTitle => ResourceManager.GetString("CollaborateWindowTitle", resourceCulture);
    public static string CollaborationFailedMessage => ResourceManager.GetString("CollaborationFailedMessage", resourceCulture);
    public static string CollaborationFailedTitle => ResourceManager.GetString("CollaborationFailedTitle", resourceCulture);
    public static string DontSaveModelAndCancel => ResourceManager.GetString("DontSaveModelAndCancel", resourceCulture);
    public static string EnableWorksharingFailureMessage => ResourceManager.GetString("EnableWorksharingFailureMessage", resourceCulture);
    public static string EnableWorksharingStep => ResourceManager.GetString("EnableWorksharingStep", resourceCulture);
    public static string EnableWorksharingSuccessMessage => ResourceManager.GetString("EnableWorksharingSuccessMessage", resourceCulture);
    public static string EnableWorksharingTitle => ResourceManager.GetString("EnableWorksharingTitle", resourceCulture);
    public static string EnableWorksharingTroubleShootingHelpMessage => ResourceManager.GetString("EnableWorksharingTroubleShootingHelpMessage", resourceCulture);
    public static string FileSaveDialogAlreadyOpenedDescription => ResourceManager.GetString("FileSaveDialogAlreadyOpenedDescription", resourceCulture);
    public static string FileSaveDialogAlreadyOpenedInstruction => ResourceManager.GetString("FileSaveDialogAlreadyOpenedInstruction", resourceCulture);
    public static string FileSaveDialogAlreadyOpenedTitle => ResourceManager.GetString("FileSaveDialogAlreadyOpenedTitle", resourceCulture);
    public static string FileSaveDialogRevit => ResourceManager.GetString("FileSaveDialogRevit", resourceCulture);
    public static string Http403Forbidden => ResourceManager.GetString("Http403Forbidden", resourceCulture);
    public static string Http503ServiceUnavailable => ResourceManager.GetString("Http503ServiceUnavailable", resourceCulture);
    public static string InvalidLinkTitle => ResourceManager.GetString("InvalidLinkTitle", resourceCulture);
    public static string InvalidLinkToA360ProjectContent => ResourceManager.GetString("InvalidLinkToA360ProjectContent", resourceCulture);
    public static string InvalidLinkToA360ProjectInstruction => ResourceManager.GetString("InvalidLinkToA360ProjectInstruction", resourceCulture);
    public static string InviteUsersHelp => ResourceManager.GetString("InviteUsersHelp", resourceCulture);
    public static string ModelFileIsReadonlyMessage => ResourceManager.GetString("ModelFileIsReadonlyMessage", resourceCulture);
    public static string ModelFileIsReadonlyTitle => ResourceManager.GetString("ModelFileIsReadonlyTitle", resourceCulture);
    public static string ModelNotSavedMessage => ResourceManager.GetString("ModelNotSavedMessage", resourceCulture);
    public static string ModelNotSavedTitle => ResourceManager.GetString("ModelNotSavedTitle", resourceCulture);
    public static string NoA360ProjectAccessMessage => ResourceManager.GetString("NoA360ProjectAccessMessage", resourceCulture);
    public static string NoA360ProjectAccessMessageContent => ResourceManager.GetString("NoA360ProjectAccessMessageContent", resourceCulture);
    public static string NoA360ProjectAccessTitle => ResourceManager.GetString("NoA360ProjectAccessTitle", resourceCulture);
    public static string NoConnection => ResourceManager.GetString("NoConnection", resourceCulture);
    public static string NoInternetConnection => ResourceManager.GetString("NoInternetConnection", resourceCulture);
    public static string OpenWindowTitle => ResourceManager.GetString("OpenWindowTitle", resourceCulture);
    public static string OperationCouldNotBeCompleted => ResourceManager.GetString("OperationCouldNotBeCompleted", resourceCulture);
    public static string SaveModelAndContinue => ResourceManager.GetString("SaveModelAndContinue", resourceCulture);
    public static string SaveToCloudFailureMessage => ResourceManager.GetString("SaveToCloudFailureMessage", resourceCulture);
    public static string SaveToCloudProgressWindowTitle => ResourceManager.GetString("SaveToCloudProgressWindowTitle", resourceCulture);
    public static string SaveToCloudStep => ResourceManager.GetString("SaveToCloudStep", resourceCulture);
    public static string SaveToCloudSuccessMessage => ResourceManager.GetString("SaveToCloudSuccessMessage", resourceCulture);
    public static string SaveToCloudTroubleShootingHelpMessage => ResourceManager.GetString("SaveToCloudTroubleShootingHelpMessage", resourceCulture);
    public static string STR_Cancel => ResourceManager.GetString("STR_Cancel", resourceCulture);
    public static string STR_ClearSearch => ResourceManager.GetString("STR_ClearSearch", resourceCulture);
    public static string STR_ConfirmDeleteSetMessage => ResourceManager.GetString("STR_ConfirmDeleteSetMessage", resourceCulture);
    public static string STR_ConfirmPublishDefaultViewsMessage => ResourceManager.GetString("STR_ConfirmPublishDefaultViewsMessage", resourceCulture);
    public static string STR_ConfirmPublishDefaultViewsMessage_C4R => ResourceManager.GetString("STR_ConfirmPublishDefaultViewsMessage_C4R", resourceCulture);
    public static string STR_ConfirmSaveNothingMessage => ResourceManager.GetString("STR_ConfirmSaveNothingMessage", resourceCulture);
    public static string STR_ConfirmSelectedSetsWithNoIncludedView => ResourceManager.GetString("STR_ConfirmSelectedSetsWithNoIncludedView", resourceCulture);
    public static string STR_CurrentUser => ResourceManager.GetString("STR_CurrentUser", resourceCulture);
    public static string STR_DefaultSetName => ResourceManager.GetString("STR_DefaultSetName", resourceCulture);
    public static string STR_DeleteSet => ResourceManager.GetString("STR_DeleteSet", resourceCulture);
    public static string STR_DuplicateNameTemplate => ResourceManager.GetString("STR_DuplicateNameTemplate", resourceCulture);
    public static string STR_DuplicateSet => ResourceManager.GetString("STR_DuplicateSet", resourceCulture);
    public static string STR_Error => ResourceManager.GetString("STR_Error", resourceCulture);
    public static string STR_Invalid_Name => ResourceManager.GetString("STR_Invalid_Name", resourceCulture);
    public static string STR_Label_Name => ResourceManager.GetString("STR_Label_Name", resourceCulture);
    public static string STR_Label_NoPreview => ResourceManager.GetString("STR_Label_NoPreview", resourceCulture);
    public static string STR_Label_PreviewTemplate => ResourceManager.GetString("STR_Label_PreviewTemplate", resourceCulture);
    public static string STR_Label_Previous => ResourceManager.GetString("STR_Label_Previous", resourceCulture);
    public static string STR_ModifyViewSet => ResourceManager.GetString("STR_ModifyViewSet", resourceCulture);
    public static string STR_NewName => ResourceManager.GetString("STR_NewName", resourceCulture);
    public static string STR_NewSet => ResourceManager.GetString("STR_NewSet", resourceCulture);
    public static string STR_OK => ResourceManager.GetString("STR_OK", resourceCulture);
    public static string STR_PreviewStatusOff => ResourceManager.GetString("STR_PreviewStatusOff", resourceCulture);
    public static string STR_PreviewStatusOn => ResourceManager.GetString("STR_PreviewStatusOn", resourceCulture);
    public static string STR_RenameSet => ResourceManager.GetString("STR_RenameSet", resourceCulture);
    public static string STR_SaveSetFailedMessage => ResourceManager.GetString("STR_SaveSetFailedMessage", resourceCulture);
    public static string STR_UnknownUser => ResourceManager.GetString("STR_UnknownUser", resourceCulture);
    public static string STR_UpgradeSetName => ResourceManager.GetString("STR_UpgradeSetName", resourceCulture);
    public static string STR_Warning => ResourceManager.GetString("STR_Warning", resourceCulture);
    public static string STR_Warning_DuplicateName => ResourceManager.GetString("STR_Warning_DuplicateName", resourceCulture);
    public static string STR_Warning_IncompleteSets => ResourceManager.GetString("STR_Warning_IncompleteSets", resourceCulture);
    public static string STR_Warning_NoSetSelected => ResourceManager.GetString("STR_Warning_NoSetSelected", resourceCulture);
    public static string String_Revit_CannotOpenSelectedFile => ResourceManager.GetString("String_Revit_CannotOpenSelectedFile", resourceCulture);
    public static string String_Revit_CentralModelCorrupted_MainInstruction => ResourceManager.GetString("String_Revit_CentralModelCorrupted_MainInstruction", resourceCulture);
    public static string String_Revit_InternetConnection => ResourceManager.GetString("String_Revit_InternetConnection", resourceCulture);
    public static string String_Revit_InternetConnectionIssue_ResourceId => ResourceManager.GetString("String_Revit_InternetConnectionIssue_ResourceId", resourceCulture);
    public static string String_Revit_LowDiskSpace => ResourceManager.GetString("String_Revit_LowDiskSpace", resourceCulture);
    public static string String_Revit_LowDiskSpace_ResourceId => ResourceManager.GetString("String_Revit_LowDiskSpace_ResourceId", resourceCulture);
    public static string String_Revit_ModelCorrupted => ResourceManager.GetString("String_Revit_ModelCorrupted", resourceCulture);
    public static string String_Revit_ModelCorrupted_ResourceId => ResourceManager.GetString("String_Revit_ModelCorrupted_ResourceId", resourceCulture);
    public static string String_Revit_ModelinUseMainContent => ResourceManager.GetString("String_Revit_ModelinUseMainContent", resourceCulture);
    public static string String_Revit_ModelinUseMainInstruction => ResourceManager.GetString("String_Revit_ModelinUseMainInstruction", resourceCulture);
    public static string String_Revit_ModelinUseTitle => ResourceManager.GetString("String_Revit_ModelinUseTitle", resourceCulture);
    public static string String_Revit_NoAccessToProjectMessage => ResourceManager.GetString("String_Revit_NoAccessToProjectMessage", resourceCulture);
    public static string String_Revit_NoBIM360ConnectionMessage => ResourceManager.GetString("String_Revit_NoBIM360ConnectionMessage", resourceCulture);
    public static string String_Revit_OperationCouldNotBeCompletedContentText => ResourceManager.GetString("String_Revit_OperationCouldNotBeCompletedContentText", resourceCulture);
    public static string String_Revit_OperationCouldNotBeCompletedMainInstruction => ResourceManager.GetString("String_Revit_OperationCouldNotBeCompletedMainInstruction", resourceCulture);
    public static string String_Revit_OperationCouldNotBeCompletedTitle => ResourceManager.GetString("String_Revit_OperationCouldNotBeCompletedTitle", resourceCulture);
    public static string String_Revit_TroubleshootInternetConnection => ResourceManager.GetString("String_Revit_TroubleshootInternetConnection", resourceCulture);
    public static string String_Revit_TroubleshootLowDiskSpace => ResourceManager.GetString("String_Revit_TroubleshootLowDiskSpace", resourceCulture);
    public static string String_Revit_TroubleshootModelCorrupted => ResourceManager.GetString("String_Revit_TroubleshootModelCorrupted", resourceCulture);
    public static string String_SingleUserTroubleShootingResourceId => ResourceManager.GetString("String_SingleUserTroubleShootingResourceId", resourceCulture);
    public static string SWCWindowTitle => ResourceManager.GetString("SWCWindowTitle", resourceCulture);
    public static string SWCRetry => ResourceManager.GetString("SWCRetry", resourceCulture);
    public static string SWCStepReloadLatest => ResourceManager.GetString("SWCStepReloadLatest", resourceCulture);
    public static string SWCStepSaveToCentral => ResourceManager.GetString("SWCStepSaveToCentral", resourceCulture);
    public static string SWCStepSaveToLocal => ResourceManager.GetString("SWCStepSaveToLocal", resourceCulture);
    public static string SWCSuccessMessage => ResourceManager.GetString("SWCSuccessMessage", resourceCulture);
    public static string SyncQueueWindowTitle => ResourceManager.GetString("SyncQueueWindowTitle", resourceCulture);
    public static string TroubleShootingHelpResourceId => ResourceManager.GetString("TroubleShootingHelpResourceId", resourceCulture);
    public static string UnauthenticatedUserMessage => ResourceManager.GetString("UnauthenticatedUserMessage", resourceCulture);
    public static string UnauthenticatedUserTitle => ResourceManager.GetString("UnauthenticatedUserTitle", resourceCulture);
    public static string worksetName => ResourceManager.GetString("worksetName", resourceCulture);
    public static string worksetNameGridLevel => ResourceManager.GetString("worksetNameGridLevel", resourceCulture);
    public static string YouMustConnect => ResourceManager.GetString("YouMustConnect", resourceCulture);
}
