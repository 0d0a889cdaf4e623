using System;
using System.Text;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Converts URN to Base64.
        /// </summary>
        public static string AsDerivativeServiceUrn(this string urn)
        {
            // Only text starting with "urn:" in any case is encoded; anything else is returned
            // unchanged. Example: "urn:a" becomes "dXJuOmE=". A null string throws.
            if (!urn.StartsWith("urn:", StringComparison.OrdinalIgnoreCase))
                return urn;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(urn));
        }

        /// <summary>
        /// Converts Base64 to URN.
        /// </summary>
        /// <param name="urn">A base 64 stream.</param>
        /// <returns>Decoded string.</returns>
        public static string AsUrn(this string urn)
        {
            // This is the inverse of AsDerivativeServiceUrn. Text without the "urn:" prefix must
            // be valid padded Base64, or FormatException is thrown.
            if (urn.StartsWith("urn:", StringComparison.OrdinalIgnoreCase))
                return urn;

            return Encoding.UTF8.GetString(Convert.FromBase64String(urn));
        }
    }

}
