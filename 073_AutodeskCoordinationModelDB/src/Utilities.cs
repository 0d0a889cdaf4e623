/*
 * Small helpers for the add-in: a readable file size, a check that an external data link belongs
 * to the BIM360 server and carries a project id and an item id, and colors adjusted to stay
 * visible on the current background. Two thin wrappers over Revit debug services complete the set.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    public static class Utilities
    {
        public static string GetFormattedFileSize(string absoluteFilePath)
        {
            string retFileSize = "";
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(absoluteFilePath);
                if (fi != null)
                {
                    // Divides the byte count by 1,048,576 and keeps at most one decimal, so
                    // 5,767,168 bytes gives "5.5" and 1,048,576 gives "1", followed by the
                    // localized unit text. Any failure, such as a missing file, leaves the empty
                    // string.
                    retFileSize = $"{fi.Length / (1024 * 1024.0):0.#}" + " " + Properties.Resources.String_Megabytes;
                }
            }
            catch (Exception)
            {
            }
            return retFileSize;
        }

        /// <summary>
        /// True only when the server id is the BIM360 server's and both the ProjectId and ItemId
        /// properties exist with non-blank values; a null type gives false.
        /// </summary>
        public static bool IsValidAutodeskDocsLink(this ExternalDataType edt)
        {
            if (edt == null)
                return false;

            if (edt.ServerId != BIM360ExternalDataTypeServer.Id)
                return false;

            bool isAValidAutodeskDocsLink = false;

            // check for valid 'Project Id' and 'Item Id' keys in externalDataType properties dictionary
            IDictionary<string, string> propertiesDictionary = edt.GetPropertiesInformation();
            string projIdStr = BIM360ExternalDataTypeServer.LinkProperties.ProjectId.ToString();
            string itemIdStr = BIM360ExternalDataTypeServer.LinkProperties.ItemId.ToString();

            if (propertiesDictionary != null &&
                propertiesDictionary.ContainsKey(projIdStr) && propertiesDictionary.ContainsKey(itemIdStr))
            {
                string projectIdValue = propertiesDictionary[projIdStr];
                string itemIdValue = propertiesDictionary[itemIdStr];

                if (!string.IsNullOrWhiteSpace(projectIdValue) &&
                    !string.IsNullOrWhiteSpace(itemIdValue))
                {
                    isAValidAutodeskDocsLink = true;
                }
            }
            return isAValidAutodeskDocsLink;
        }

        public static Color GetRevealHiddenElementsColor_AdjustedForBackground()
        {
            Color c = new Color(214, 2, 107);

            return AdjustedForBackground(c);
        }

        /// <summary>
        /// Returns null for a null or invalid color. On a dark background the color is inverted so
        /// it keeps contrast; otherwise it is returned as is.
        /// </summary>
        public static Color AdjustedForBackground(Color color)
        {
            Color retColor = null;
            if (color != null && color.IsValid)
            {
                if (IsColorDark(ColorOptions.GetColorOptions().BackgroundColor))
                {
                    retColor = InvertColor(color);
                }
                else
                {
                    retColor = color;
                }
            }
            return retColor;
        }

        public static bool UseInternalUtilities()
        {
            // True when Revit's debug mode flag with this name is set.
            return Autodesk.Revit.ApplicationServices.Application.IsDebugModeSet("Lightbox_InternalUtilities");
        }


        public static void PostInHouseDbgWarn(string message)
        {
            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(message);
        }


        private static bool IsColorDark(Color color)
        {
            // A weighted sum of squared channels whose weights add up to 1000, so this tests
            // whether the weighted root-mean-square brightness is below 130. Black gives 0 and
            // counts as dark; white gives 65,025,000 and does not, which still fits in an int.
            return ((color.Red * color.Red * 241) + (color.Green * color.Green * 691) + (color.Blue * color.Blue * 68)) < (130 * 130 * 1000);
        }

        private static Color InvertColor(Color color)
        {
            // XOR with 0xFF equals 255 minus each channel, so (214, 2, 107) becomes (41, 253,
            // 148).
            return new Color((byte)(color.Red ^ 0xFF), (byte)(color.Green ^ 0xFF), (byte)(color.Blue ^ 0xFF));
        }
    }
}
