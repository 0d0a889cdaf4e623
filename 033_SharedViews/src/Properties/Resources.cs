/*
 * Holds the shared-view strings as fixed English literals, each property returning the same text
 * on every read. The three stage texts back NotificationHelper.StageText, and ProcessError is its
 * default error heading.
 */
namespace SharedViews.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string AnotherShareIsCreateTxt => "Another shared view is being created. Wait until it finishes, then try again.";
        internal static string ContactSupport => "Contact support";
        internal static string DefaultHintStr => "Enter a name for the shared view";
        internal static string ExtractErrorInstruct => "The views could not be processed.";
        /// <summary>
        /// Nine characters in one string: backslash, slash, colon, asterisk, question mark, double
        /// quote, less-than, greater-than and bar. The C# escapes make the backslash and the quote
        /// one character each.
        /// </summary>
        internal static string IlegalNameCharacter => "\\/:*?\"<>|";
        internal static string NameErrEmpty => "Enter a name.";
        /// <summary>
        /// It ends in a colon and a space, so a list of characters can follow directly.
        /// </summary>
        internal static string NameErrIlegalCharacter => "The name can't contain any of these characters: ";
        internal static string NameErrTooLong => "The name is too long.";
        internal static string NoInternetConnection => "No internet connection. Check your connection and try again.";
        internal static string NotSupportCentralFileAndLink => "Shared views can't be created from a Revit Server central model or a model that links one.";
        internal static string ProcessError => "Unable to create the shared view";
        internal static string SaveDialogContent => "Save the model before you create a shared view.";
        internal static string SaveDialogTitle => "Shared Views";
        internal static string UnableCreateTxt => "Unable to create a shared view";
        internal static string UnexpectedError => "An unexpected error occurred.";
        internal static string ViewNotSupported => "This view type can't be shared. Open a view that can be printed.";
        internal static string WhyProcessFail => "Why did this fail?";
        /// <summary>
        /// These three match the ProcessingStage values in pipeline order.
        /// </summary>
        internal static string CopyToTempFolder => "Preparing the model...";
        internal static string ExtractData => "Processing the views...";
        internal static string Upload => "Uploading...";
    }
}
