using System;
using System.IO;
using System.Text;

namespace PnIDModeler.Web
{
    /// <summary>
    /// File and naming helpers of the cloud client: where the add-in's files and a project's
    /// downloads lie, forced file writes, and the URL-safe form of a document URN.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// A file beside this assembly, e.g. the viewer page or the cloud configuration.
        /// </summary>
        public static string GetPluginPath(string fileName)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Utils).Assembly.Location), fileName);
        }

        /// <summary>
        /// The local copy of a project's substitution palettes.
        /// </summary>
        public static string getSubstitutionFileName(string projectId)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PnIDModeler", projectId);
            return Path.Combine(folder, CloudDocumentService.SYMBOLFILENAME);
        }

        /// <summary>
        /// Base64 of the URN's UTF-8 bytes in the URL-safe alphabet, without padding: "a:b?" gives
        /// "YTpiPw".
        /// </summary>
        public static string ToSafeBase64String(string urn)
        {
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(urn));
            return base64.TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Creates the folder when it is missing, stamped with the given time.
        /// </summary>
        public static void CreateLocalFolder(string folder, DateTime creationTime)
        {
            if (string.IsNullOrEmpty(folder) || Directory.Exists(folder))
                return;
            Directory.CreateDirectory(folder);
            Directory.SetCreationTime(folder, creationTime);
        }

        /// <summary>
        /// Copies source over target, even when the target is read-only.
        /// </summary>
        public static void OverwriteFileForced(string source, string target)
        {
            if (File.Exists(target))
                File.SetAttributes(target, FileAttributes.Normal);
            File.Copy(source, target, true);
        }

        /// <summary>
        /// Sets the file's last write time, even when it is read-only; its attributes are kept.
        /// </summary>
        public static void SetLastWriteTimeForced(string fileName, DateTime lastWriteTime)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            File.SetAttributes(fileName, FileAttributes.Normal);
            File.SetLastWriteTime(fileName, lastWriteTime);
            File.SetAttributes(fileName, attributes);
        }

        public static void SetFileReadOnly(string fileName, bool readOnly)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            attributes = readOnly ? attributes | FileAttributes.ReadOnly : attributes & ~FileAttributes.ReadOnly;
            File.SetAttributes(fileName, attributes);
        }
    }
}
