/*
 * Helpers that read Revit object properties by reflection to build the type names and ID strings
 * used as keys in the element set, and that look up an output folder and log path in the registry.
 * The static revitVersion field is shared state: it is part of both the registry key and the
 * fallback folder, so it must be set before those lookups are called.
 */
using System;
using System.IO;
using System.Reflection;

namespace FMERevitExporter
{
    static class Utils
    {
        public static string revitVersion = "2014";  //NOTE: Default is 2014

        /// <summary>
        /// Finds a public property with this name and return type; returns null when the element is
        /// null or no readable property matches, and an empty string when reflection or the getter
        /// throws.
        /// </summary>
        public static object getElementPropValue(string propName, Type propType, ref object element)
        {
            object value = null;

            if (element == null)
            {
                return value;
            }

            try
            {
                //This check is enough to guard against non-extant properties/non-readable/non-existence due to exceptions
                PropertyInfo info = element.GetType().GetProperty(propName, propType);
                if (info != null && info.CanRead)
                {
                    value = info.GetValue(element, null);
                }
            }
            catch (Exception)
            {
                value = "";
            }


            return value;
        }

        public static string getFMEElementType(ref object element)
        {
            string elementType = element.GetType().ToString();

            //Categories and parameters get a prefix; parameters are typed by their parent element
            if (element is Autodesk.Revit.DB.Category)
            {
                // Example: a Category object gives "Category." followed by its full .NET type
                // name.
                elementType = "Category." + elementType;
            }
            else if (element is Autodesk.Revit.DB.Parameter)
            {
                object parentElement = getElementPropValue("Element", typeof(Autodesk.Revit.DB.Element), ref element) as Autodesk.Revit.DB.Element;
                // A parameter is typed by the class of the element it belongs to, e.g.
                // "Parameter.Autodesk.Revit.DB.Wall".
                elementType = "Parameter." + parentElement.GetType().ToString();
            }

            return elementType;
        }

        public static string getElementID(ref object element)
        {
            string elementType = getFMEElementType(ref element);

            // The result always starts with the type name, so equal IDs on different types give
            // different keys.
            string elementId = getElementPropValue("Id", typeof(Autodesk.Revit.DB.ElementId), ref element).ToString();

            //Add the parent id if parameter is being passed
            if (element is Autodesk.Revit.DB.Parameter)
            {
                object parentElement = getElementPropValue("Element", typeof(Autodesk.Revit.DB.Element), ref element) as Autodesk.Revit.DB.Element;
                // For a parameter with Id 5 on an element with Id 42 the ID part becomes "5:42",
                // giving "<type>:5:42".
                elementId += ":" + getElementPropValue("Id", typeof(Autodesk.Revit.DB.ElementId), ref parentElement).ToString();
            }

            return elementType + ":" + elementId;
        }


        public static string getRevitRegistryString(string regStringName)
        {
            string productKey = "FME Exporter for Autodesk Revit " + revitVersion;
            string registryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Safe Software Inc.\Feature Manipulation Engine\Extensions\" + productKey + @"\Settings";

            string regValue = null;

            try
            {
                // Reads from HKEY_LOCAL_MACHINE; a missing key or value gives null.
                regValue = (string)Microsoft.Win32.Registry.GetValue(registryPath, regStringName, null);

                if (regValue == null)
                {
                    // On a miss, the lookup is retried once under the alternate product key name.
                    registryPath = registryPath.Replace("FME Exporter", "FME Revit Exporter");
                    regValue = (string)Microsoft.Win32.Registry.GetValue(registryPath, regStringName, null);
                }
            }
            catch (System.Security.SecurityException)
            {
            }

            // Null when neither key holds the value or when registry access is denied.
            return regValue;
        }


        //Default FME-Revit output directory
        public static string getRegRVZOutputDir()
        {
            // Registry setting first; if it is missing or cannot be created, a folder under the
            // user's documents is used.
            string outputDir = getRevitRegistryString("RVZ_OUTPUT");

            //Attempt to create directory if it doesn't exist
            if (outputDir != null && !Directory.Exists(outputDir))
            {
                try
                {
                    Directory.CreateDirectory(outputDir);
                }
                catch (Exception)
                {
                    outputDir = null;
                }
            }

            //Fall back to a directory under the user's documents folder
            if (outputDir == null)
            {
                // Path is Documents, then "FME Exporter for Revit", then revitVersion, then
                // "exported"; null is returned if this cannot be created either.
                outputDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "FME Exporter for Revit", revitVersion, "exported");
                if (!Directory.Exists(outputDir))
                {
                    try
                    {
                        Directory.CreateDirectory(outputDir);
                    }
                    catch (Exception)
                    {
                        outputDir = null;
                    }
                }
            }

            return outputDir;
        }

        public static string getRegLogFilePath()
        {
            string logPath = getRevitRegistryString("FME_LOG");

            if (logPath != null)
            {
                string logDir = Path.GetDirectoryName(logPath);

                if (!Directory.Exists(logDir))
                {
                    try
                    {
                        Directory.CreateDirectory(logDir);
                    }
                    catch (Exception)
                    {
                        logPath = null;
                    }
                }

                if (logPath != null)
                {
                    // A timestamp is inserted before the extension, so "export.log" becomes
                    // "export" plus yyyyMMdd_HHmmss plus ".log", which gives each run its own
                    // file.
                    string logfileTimeStamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");

                    string logfileName = Path.GetFileNameWithoutExtension(logPath) + logfileTimeStamp + Path.GetExtension(logPath);

                    // Rebuilds the path in the original directory with the new file name.
                    logPath = Path.Combine(logDir, logfileName);
                }
            }

            return logPath;
        }
    }
}
