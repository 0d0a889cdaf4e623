using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SiteLinker
{
    /// <summary>
    /// Local folders for files the site linker fetches.
    /// </summary>
    public static class ExternalFileUtils
    {
        /// <summary>
        /// A temp folder of its own for each source path: the same path always gets the same folder.
        /// </summary>
        public static string GetFileBasedTempFolder(string fullPath)
        {
            using (var sha = SHA1.Create())
            {
                var hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(fullPath))).Replace("-", "");
                return Path.Combine(Path.GetTempPath(), "SiteLinker", Path.GetFileNameWithoutExtension(fullPath) + "_" + hash.Substring(0, 8));
            }
        }
    }
}
