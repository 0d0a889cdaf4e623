namespace ModelBrowser.WorksharingUI
{
    /// <summary>The collaborate dialogs' strings.</summary>
    internal static class CollaborateUIRes
    {
        internal static string CollaborateWindowTitle => "Collaborate";
        internal static string CollaborateWindowMessage => "How do you want to collaborate?";
        internal static string CollaborateWithinNetwork => "Within your network";
        internal static string CollaborateInCloud => "In the cloud";
        internal static string CollaborationFailedTitle => "Collaboration failed";
        internal static string CollaborationFailedMessage => "Collaboration could not be enabled for this model.";
        internal static string CollaborationProgressTitle => "Collaborate in the cloud";
        internal static string CollaborateEnablingWorksharing => "Enabling worksharing…";
        internal static string CollaborateEnabledWorksharing => "Worksharing enabled";
        internal static string CollaborateEnableWorksharingFailed => "Worksharing could not be enabled";
        internal static string CollaborateUploadingModel => "Uploading the model…";
        internal static string ModelNotSavedTitle => "Model not saved";
        internal static string ModelNotSavedMessage => "The model must be saved before collaboration starts.";
        internal static string SaveModelAndContinue => "Save the model and continue";
        internal static string DontSaveModelAndCancel => "Don't save the model and cancel";
        internal static string ModelFileIsReadonlyTitle => "Model file is read-only";
        internal static string ModelFileIsReadonlyMessage => "The model file is read-only and can't be saved.";
        internal static string OperationCouldNotBeCompleted => "The operation could not be completed.";
        internal static string DefaultWorksetNameGridsAndLevels => "Shared Levels and Grids";
        internal static string DefaultWorksetName => "Workset1";
        internal static string Ok => "OK";
        internal static string Cancel => "Cancel";
        internal static string Close => "Close";
    }
}
