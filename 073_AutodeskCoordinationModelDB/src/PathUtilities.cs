/*
 * Converts paths between absolute form and form relative to the folder of a saved Revit document,
 * and compares paths given in either form. Each public method first handles empty input, a null
 * document and an unsaved document by returning the input unchanged or false and writing a journal
 * comment. A path that is already in the wanted form comes back silently. AreThosePathsEquivalent
 * relies on MakeAbsolutePathFromDocument for its second comparison.
 */
using System;
using System.IO;

namespace Autodesk.CoordinationModelDB
{
    public class PathUtilities
    {
        /// <summary>
        /// Attempts to make the absolutePath relative to the document path if both are on the same drive.
        /// Returns the absolute path if failed.
        /// </summary>
        public static string MakeRelativePathToDocument(Autodesk.Revit.DB.Document document, string absolutePath)
        {
            if (string.IsNullOrEmpty(absolutePath))
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeRelativePathToDocument failed because absolutePath is null or empty.");
                return absolutePath;
            }

            if (!Path.IsPathRooted(absolutePath))
            {
                return absolutePath;
            }

            if (null == document)
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeRelativePathToDocument failed because document is null.");
                return absolutePath;
            }

            if (string.IsNullOrEmpty(document.PathName))
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeRelativePathToDocument failed because document.PathName is null (document not yet saved?).");
                return absolutePath;
            }

            if (Path.GetPathRoot(absolutePath) == Path.GetPathRoot(document.PathName))
            {
                Uri absoluteUri = new Uri(absolutePath);
                Uri documentUri = new Uri(document.PathName);

                // The document URI names a file, so the result is relative to its folder: document
                // "C:\p\m.rvt" and path "C:\p\links\a.nwc" give "links/a.nwc".
                Uri relativeUri = documentUri.MakeRelativeUri(absoluteUri);
                // MakeRelativeUri escapes characters such as spaces as %20, so the text is
                // unescaped back into a plain path.
                string relativePath = Uri.UnescapeDataString(relativeUri.ToString());

                // For file URIs the '/' separators are replaced with the system directory
                // separator, turning "links/a.nwc" into "links\a.nwc" on Windows.
                if (absoluteUri.Scheme.Equals(Uri.UriSchemeFile, StringComparison.InvariantCultureIgnoreCase))
                {
                    // It is the /&#92; that is possible issue
                    relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                }

                return relativePath;
            }
            else
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeRelativePathToDocument failed because absolutePath and document.PathName are not on the same drive.");
                return absolutePath;
            }
        }

        /// <summary>
        /// Attempts to make the relativePath absolute to the document path if relativePath is relative.
        /// Returns the absolute path if failed.
        /// </summary>
        public static string MakeAbsolutePathFromDocument(Autodesk.Revit.DB.Document document, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeAbsolutePathFromDocument failed because relativePath is null or empty.");
                return relativePath;
            }

            if (Path.IsPathRooted(relativePath))
            {
                return relativePath;
            }

            if (null == document)
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeAbsolutePathFromDocument failed because document is null.");
                return relativePath;
            }

            if (string.IsNullOrEmpty(document.PathName))
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeAbsolutePathFromDocument failed because document.PathName is null (document not yet saved?).");
                return relativePath;
            }

            string documentDirectoryName = Path.GetDirectoryName(document.PathName);
            if (!string.IsNullOrEmpty(documentDirectoryName))
            {
                // Path.GetFullPath resolves against the process current directory, so that
                // directory is switched to the document folder for the call and then set back; the
                // switch is process-wide while it lasts.
                string originalCurrentDirectory = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(documentDirectoryName);
                string absolutePath = Path.GetFullPath(relativePath);
                Directory.SetCurrentDirectory(originalCurrentDirectory);
                return absolutePath;
            }
            else
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel MakeAbsolutePathFromDocument failed because document directory is null.");
                return relativePath;
            }
        }

        /// <summary>
        /// Check if 2 path are same with same drive. One can be relative and another need be absolute.
        /// </summary>
        public static bool AreThosePathsEquivalent(Autodesk.Revit.DB.Document document, string path1, string path2)
        {
            if (path1 != null && path2 != null && string.Equals(
                path1.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant(),
                path2.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant(),
                StringComparison.InvariantCulture))
            {
                return true;
            }

            if (null == document)
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel AreThosePathsEquivalent failed because document is null.");
                return false;
            }

            if (string.IsNullOrEmpty(document.PathName))
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel AreThosePathsEquivalent failed because document.PathName is null (document not yet saved?).");
                return false;
            }

            // These null checks come after the document checks, so a null path together with a
            // null document is logged as a document problem; the result is false either way.
            if (null == path1)
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel AreThosePathsEquivalent failed because path1 is null.");
                return false;
            }

            if (null == path2)
            {
                CoordinationModelDBApplication.WriteJournalComment("CoordinationModel AreThosePathsEquivalent failed because path2 is null.");
                return false;
            }

            string absolutePath1 = MakeAbsolutePathFromDocument(document, path1);
            string absolutePath2 = MakeAbsolutePathFromDocument(document, path2);
            return string.Equals(
                absolutePath1.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant(),
                absolutePath2.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).ToUpperInvariant(),
                StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Take a string calledFile that represents a file and determines if it is a full absolute path.
        /// This method will not throw.
        /// </summary>
        /// <param name="path">The path of a file to check for absolute path</param>
        /// <returns>bool based on if it is fully rooted path</returns>
        public static bool IsPathRooted(string path)
        {
            bool isPathRooted = false;
            try
            {
                // Any exception from Path.IsPathRooted is swallowed, so the method returns false
                // both for unrooted paths and for input that makes it throw.
                isPathRooted = Path.IsPathRooted(path);
            }
            catch (Exception)
            {
            }
            return isPathRooted;
        }
    }
}
