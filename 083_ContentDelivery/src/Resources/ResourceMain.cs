/*
 * Keeps the content-library window's fixed texts as read-only static strings: its title, the
 * subscription notice and prompt, a help label and the download-failure message.
 */
namespace ContentDelivery.Resources
{
    /// <summary>The add-in's strings.</summary>
    internal static class ResourceMain
    {
        internal static string ContentBrowserWindowTitle => "Load Family from the Content Library";
        internal static string ContentBrowserSubscriptionContent => "Loading families from the cloud content library is a subscription benefit.";
        internal static string ContentBrowserSubscriptionMessage => "Subscribe to load families from the content library.";
        internal static string ContentBrowserHelp => "Learn about the content library";
        /// <summary>
        /// Suggests checking the connection and retrying, so it fits a network failure rather than
        /// bad content data.
        /// </summary>
        internal static string ContentBrowserFailedDownload => "The content could not be downloaded. Check your connection and try again.";
    }
}
