/*
 * Reads version details for the running product from an XML file in a UPI folder beside the host
 * executable and returns them as a VersionConfig. GetUPIConfig scans the children of every
 * upi_element. When a child's value attribute names a known key, that key's value comes from the
 * child's next sibling through GetNextAttributeString. The build key is different: it takes the
 * file version of a file named by the sibling's FileAttributeReader entries. Each step and any
 * failure is written to the Revit journal, and fields that are never found keep their starting
 * values.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.CloudWorksharing.Clients.Gateway
{
    public class UPIUtilitySCH
    {
        /// <summary>
        /// Used only to write journal comments.
        /// </summary>
        private readonly ControlledApplication _controlledApplication;

        public UPIUtilitySCH(ControlledApplication controlledApplication)
        {
            _controlledApplication = controlledApplication;
        }

        // Accesses the version data from the upiconfig file rather than the version file.

        public VersionConfig GetUPIConfig()
        {
            // First attempt to pull the information out.  Otherwise, leave it empty

            string productLine = "REVIT";
            // These stay empty, and the product line stays REVIT, when a key is absent or the scan
            // fails before reaching it.
            string release = "";
            string master = "";
            string build = "";

            // One try block covers the whole scan, so the first exception ends it. Values assigned
            // before that exception are still returned.
            try
            {
                // The host process's main module is used so the config is found next to the
                // running executable, not relative to the working directory.
                string exe = Process.GetCurrentProcess().MainModule.FileName;

                // get the configuration file from the UPI / upiconfig folder
                string exeFilePath = Path.GetDirectoryName(exe);

                // Read the upi config .xml file:
                string upiConfigFile = Path.Combine(exeFilePath, "UPI", "upiconfig.xml");
                this.JournalCollaborationStatus(nameof(GetUPIConfig), "UpiConfig: " + upiConfigFile);
                string upiConfig = File.ReadAllText(upiConfigFile);

                XDocument upiConfigXFile = XDocument.Parse(upiConfig);
                // Descendants matches upi_element nodes at any depth, and a key seen again later
                // overwrites the earlier value.
                var upiElementRoot = upiConfigXFile.Descendants("upi_element");
                foreach (var upiElement in upiElementRoot)
                {
                    var upiElementDec = upiElement.Elements();
                    foreach (var upiElementAttrib in upiElementDec)
                    {
                        if (upiElementAttrib.Attributes("value").Count() != 0)
                        {
                            //Pick out the appropriate attributes
                            var attrib = upiElementAttrib.Attribute("value").Value;
                            switch (attrib)
                            {
                                case "productline":
                                    productLine = GetNextAttributeString(upiElementAttrib);
                                    break;

                                case "release":
                                    release = GetNextAttributeString(upiElementAttrib);
                                    break;

                                case "master":
                                    master = GetNextAttributeString(upiElementAttrib);
                                    break;

                                case "build":
                                    // The version file is accesed using 'FileAttributeReader' and a path.
                                    var upiVersionElements = ((XElement)upiElementAttrib.NextNode).DescendantNodes();
                                    foreach (XElement elementValue in upiVersionElements)
                                    {
                                        // Each descendant must carry a name attribute, or the scan
                                        // stops at the catch below. If several FileAttributeReader
                                        // entries exist, the last one sets build.
                                        if (elementValue.Attribute("name").Value.Equals("FileAttributeReader"))
                                        {
                                            string fileName = elementValue.Attribute("path").Value;
                                            string versionPath = exeFilePath + @"\UPI\" + fileName;
                                            if (!File.Exists(versionPath))
                                            {
                                                this.JournalCollaborationStatus(nameof(GetUPIConfig), "UpiConfig: " + versionPath + " not found, trying parent directory");
                                                //Check the Autodesk folder
                                                versionPath = exeFilePath + fileName.Remove(0, 3); // Remove the UPI\ section of the string
                                            }

                                            // If no file exists at this path either, the exception
                                            // ends the scan and build stays empty.
                                            build = FileVersionInfo.GetVersionInfo(versionPath).FileVersion;
                                        }
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The caller is not told of the failure and receives whatever was read before it.
                this.JournalCollaborationStatus(nameof(GetUPIConfig), "UpiConfig: " + e.Message);
            }

            //Return the found values
            return new VersionConfig()
            {
                Product = productLine,
                Release = release,
                Master = master,
                Build = build
            };
        }

        /// <summary>
        /// Given a key element such as &lt;k value="release"/&gt;, returns the value attribute of
        /// the node right after it, or an empty string when there is no next node or no such
        /// attribute.
        /// </summary>
        private static string GetNextAttributeString(XElement element)
        {
            if (element.NextNode != null && ((XElement)element.NextNode).Attribute("value") != null)
            {
                return ((XElement)element.NextNode).Attribute("value").Value;
            }
            return "";
        }

        private void JournalCollaborationStatus(string callersName, string message)
        {
            // Messages appear in the journal as "Collaborate: caller: message".
            _controlledApplication.WriteJournalComment("Collaborate: " + callersName + ": " + message, true);
        }
    }

    public class VersionConfig
    {
        public string Product { get; set; }
        public string Release { get; set; }
        public string Master { get; set; }
        public string Build { get; set; }
    }

}
