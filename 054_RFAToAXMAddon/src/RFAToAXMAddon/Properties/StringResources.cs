/*
 * Fixed English text for the conversion's dialogs: the settings form's title and labels, the
 * empty-library message, and the success and failure titles and texts.
 */
namespace RFAToAXMAddon.Properties
{
    /// <summary>The conversion's strings.</summary>
    internal static class StringResources
    {
        /// <summary>
        /// The progress form uses this title as well.
        /// </summary>
        internal static string ExportSettingsTitle => "Convert Families to FormIt Content";
        internal static string ExportSettingsFamilyLibrary => "Family library folder:";
        internal static string ExportSettingsContentLibrary => "Content library folder:";
        internal static string ExportSettingsNoFamilies => "The family library folder holds no family files.";
        internal static string ExportSettingsSuccessTitle => "Conversion Complete";
        internal static string ExportSettingsSuccessText => "Every family was converted.";
        internal static string ExportSettingsFailureTitle => "Conversion Failed";
        internal static string ExportSettingsFailureText => "Some families could not be converted.";
    }
}
