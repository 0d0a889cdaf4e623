using System.Collections.Generic;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// Combine MIME type and single file extension nate
    /// </summary>
    public static class MIMEHelper
    {
        /// <summary>
        /// Keys are compared case-sensitively, so only lower-case extensions with a leading dot are
        /// stored.
        /// </summary>
        private static Dictionary<string, string> mMIMEMap = new Dictionary<string, string>();

        static MIMEHelper()
        {
            // Add throws on a duplicate key. Here that would fail the static constructor and make
            // the class unusable.
            mMIMEMap.Add(".png", "application/image");
            mMIMEMap.Add(".dwg", "application/vnd.autodesk.autocad.dwg");
            mMIMEMap.Add(".ifc", "application/vnd.autodesk.cad");
            mMIMEMap.Add(".jpg", "application/image");
        }


        /// <summary>
        /// Gets the MIME type for a file extension.
        /// </summary>
        /// <param name="fileExtension">File extension including the leading dot</param>
        /// <returns>The MIME type, or "application/others" when unknown</returns>
        public static string GetMIME(string fileExtension)
        {
            string extension = string.Empty;
            // Null or empty input becomes an empty key that is never in the map.
            if (!string.IsNullOrEmpty(fileExtension))
            {
                extension = fileExtension.ToLower();
            }

            // Unknown extensions and extensions without a dot fall through. Example: "png" gives
            // "application/others", ".PNG" gives "application/image".
            if (mMIMEMap.ContainsKey(extension))
            {
                return mMIMEMap[extension];
            }


            return "application/others";
        }

    }
}
