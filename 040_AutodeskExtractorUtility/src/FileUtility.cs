using System;
using System.IO;
using Autodesk.ExtractorUtility;

namespace Autodesk.ExtractorUtility
{
    public class FileUtility
    {
        /// <summary>
        /// Defaults to no unit, unlike ByteConvertMB; throws if the file does not exist.
        /// </summary>
        public static string FileSizeInMBUnit(string filePath, bool withUnit = false)
        {
            var file = new FileInfo(filePath);
            var fileSizeInMB = file.Length;

            return ByteConvertMB(fileSizeInMB, withUnit);
        }

        /// <summary>
        /// convert bytes into string in MB, unit.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="withUnit"></param>
        /// <returns>the unit will be MB is true, otherwise, there is no unit.</returns>
        public static string ByteConvertMB(long bytes, bool withUnit = true)
        {
            // Binary megabytes; e.g. 962,560 bytes is about 0.92 and rounds up to "1".
            var MB =  bytes / Math.Pow(1024, 2);

            // have to round up, for example, one of the item size is 940KB wchich will be 0.87XXXXMB,
            // shows 0MB can not help users to know the size of this item.
            var megaBytesString = ((int) (Math.Ceiling(MB))).ToString();
            if (withUnit)
            {
                return megaBytesString + "MB";
            }

            return megaBytesString;
        }

        /// <summary>
        /// Trims the name so folder, separator, name, dot and extension total at most 256 chars;
        /// e.g. a 200-char folder and "svf" allow 51 name chars. retName returns the final file
        /// name with its extension.
        /// </summary>
        public static string GetFullFilePath(string folder, string fileName, string fileExt, out string retName)
        {
            // not 100% sure however some software have issue on the max length of 256.

            retName = fileName;
            // A folder longer than about 250 chars makes the length negative and Substring throws.
            var maxFileLength = 256 - folder.Length - 1;
            var maxNameLengthForExt = maxFileLength - fileExt.Length - 1;

            if (fileName.Length > maxNameLengthForExt)
            {
                retName = fileName.Substring(0, maxNameLengthForExt); // shorten the name
            }
            retName = retName + ".";
            retName = retName + fileExt; // add the extension

            return Path.Combine(folder, retName);
        }
    }
}
