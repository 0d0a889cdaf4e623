/*
 * Provides the web UI base URI by reading the "WebUIBaseUri" app setting through the
 * ConfigurationHelper singleton. It also checks a file's integrity by hashing its contents with
 * SHA-256 and comparing the digest to a fixed value.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace Autodesk.Revit.WebUI
{
    public class RevitWebUIConfigurationProvider : IWebUIConfigurationProvider
    {
        public RevitWebUIConfigurationProvider()
        {
        }

        /// <summary>
        /// Returns null when Revit's config file was not loaded or the key is absent; callers get
        /// no default.
        /// </summary>
        public virtual string GetBaseUri()
        {
            var baseUri = ConfigurationHelper.Instance.Settings?["WebUIBaseUri"]?.Value;

            return baseUri;
        }
    }

    internal class SwIntegrityChecker
    {
        public static string CalculateFileHash(string filePath)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                using (FileStream fileStream = File.OpenRead(filePath))
                {
                    byte[] hashBytes = sha256.ComputeHash(fileStream);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        // Each byte becomes two lowercase hex digits, so a SHA-256 digest gives a
                        // 64-character string.
                        sb.Append(hashBytes[i].ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
        }

        private const string SwHashCode = "fdaad9d0bda5f1da9533e5f4ee1a6d6fdcf0d8a6d1d0cad7591ecd39338e9f74";
        public static bool VerifyFileIntegrity(string filePath)
        {
            string calculatedHash = CalculateFileHash(filePath);
            // The comparison ignores case, so a digest written in uppercase hex would match as
            // well.
            return string.Equals(SwHashCode, calculatedHash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
