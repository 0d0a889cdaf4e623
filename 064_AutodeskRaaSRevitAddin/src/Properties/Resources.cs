/*
 * Holds the add-in's user-facing texts as fixed strings and its loading image. Every member is a
 * read-only property that builds its value on each read, so each read of the loading image makes a
 * new blank 32 x 32 bitmap.
 */
namespace Autodesk.RaaS.RevitAddin.Properties
{
    /// <summary>The add-in's strings and its loading image.</summary>
    internal static class Resources
    {
        internal static string STR_ERROR_TITLE => "Render in Cloud";
        internal static string STR_ERROR_HEAD => "The render could not be started.";
        /// <summary>
        /// The trailing space lets the caller append the error's own text directly, as in "An error
        /// occurred: " followed by the message.
        /// </summary>
        internal static string STR_ERROR_BODY => "An error occurred: ";
        internal static string STR_WT_SAVE => "Save the project before rendering it in the cloud.";
        internal static string STR_ERROR_CONNECT => "Cannot connect to the rendering service.";
        internal static string STR_ERROR_CONNECT_DETAIL => "Check your internet connection and proxy settings.";
        internal static string STR_ERROR_CONNECT_MORE => "Learn more";
        internal static string STR_ERROR_NOVIEW => "The project has no 3D view to render.";
        internal static string STR_ERROR_SELECTED_VIEWNAME => "A selected view is no longer in the project.";
        /// <summary>
        /// The export's code is appended after "Code: " in the same way.
        /// </summary>
        internal static string STR_ERROR_TRANSLATE => "The views could not be exported. Code: ";
        internal static string STR_ERROR_AUTHEN => "Your sign-in has expired. Sign in again.";
        internal static string STR_ERROR_FILEUPLOAD => "The scene file could not be uploaded.";
        internal static string STR_MISSTEXTUREDLG_TITLE => "Missing textures";
        internal static string STR_MISSTEXTUREDLG_Prompt => "Some textures are missing; these views render without them:";
        /// <summary>
        /// This is also the caption of the first-run dialog, and it has the same text as the error
        /// title.
        /// </summary>
        internal static string STR_BUTTON_RENDERONLINE => "Render in Cloud";
        internal static string STR_INFO_RENDERING_TITLE => "Rendering";
        /// <summary>
        /// The {0} slot is filled by string.Format with whatever text the caller passes; no space
        /// separates it from "are".
        /// </summary>
        internal static string STR_INFO_RENDERING_MSG => "The views of {0}are rendering. See the gallery for their status.";
        internal static string STR_INFO_RENDERING_ACTION => "Open gallery";
        internal static string STR_RENDER_COMPLETE => "Render complete";
        internal static string STR_RENDER_PROBLEM => "Render problem";
        internal static string STR_VIEW_IMAGES_NOW => "View images now";
        internal static string STR_INFO_LEARNMORE => "Learn more";
        internal static string STR_INFO_RENDERCOMPLETED => "\"{0}\" is rendered.";
        /// <summary>
        /// The count of other views is fixed at one here, so this takes a single argument.
        /// </summary>
        internal static string STR_INFO_RENDERCOMPLETED_TWO => "\"{0}\" and 1 other view are done.";
        /// <summary>
        /// With {0} = "North" and {1} = 3, string.Format gives "\"North\" and 3 other views are
        /// rendered."
        /// </summary>
        internal static string STR_INFO_RENDERCOMPLETED_MORE => "\"{0}\" and {1} other views are rendered.";
        internal static string STR_INFO_RENDERFAILED => "\"{0}\" failed to render.";
        internal static string STR_INFO_RENDERFAILED_MORE => "\"{0}\" and {1} other views failed to render.";
        /// <summary>
        /// This text takes no arguments; the form below takes the count as {0}.
        /// </summary>
        internal static string STR_INFO_RENDFAILED_OLNLYONE => "1 view failed to render.";
        internal static string STR_INFO_RENDERFAILED_OTHER => "{0} views failed to render.";

        /// <summary>The busy image of the uploading dialog.</summary>
        internal static System.Drawing.Bitmap loading => new System.Drawing.Bitmap(32, 32);
    }
}
