/*
 * Fixed English strings for the site UI: an error dialog's text, the application name and a
 * transaction name.
 */
namespace SiteUI.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources1
    {
        internal static string String_ErrorOpeningDialog => "The Boolean perturbation settings could not be opened.";
        internal static string String_Revit => "Site";
        internal static string StringTransaction => "Set Cut Void Stability";
    }
}
