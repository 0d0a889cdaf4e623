using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;

namespace ContentDeliveryBase
{
    /// <summary>
    /// Downloads the content that the library page picks and loads its families into the document. The page describes the content as
    /// JSON: one item or a list of items, each with its "url" and its "fileName" (a family file, or a file beside one, such as its type
    /// catalog). Each download goes to a folder of its own under the temporary folder.
    /// </summary>
    public static class Loader
    {
        public const string FamilyExtension = ".rfa";

        /// <summary>A new folder name for one session's downloads; the folder is not created.</summary>
        public static string GenerateDownloadFolderName()
        {
            return Path.Combine(Path.GetTempPath(), "ContentDelivery", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Downloads every item into one new folder; filepath is the family file among them. False, with the reason in errMessage,
        /// when the data can't be read, a download fails or no family file came.
        /// </summary>
        public static bool DownloadAllContent(ControlledApplication application, string contentData, ref string filepath, ref string errMessage)
        {
            List<JObject> items;
            try
            {
                JToken data = JToken.Parse(contentData);
                items = data is JArray list ? list.OfType<JObject>().ToList() : new List<JObject> { (JObject)data };
            }
            catch (Exception e)
            {
                errMessage = "Invalid content data: " + e.Message;
                return false;
            }
            string folder = GenerateDownloadFolderName();
            Directory.CreateDirectory(folder);
            using (var client = new WebClient())
            {
                foreach (JObject item in items)
                {
                    string url = (string)item["url"];
                    string fileName = Path.GetFileName((string)item["fileName"] ?? string.Empty);
                    if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(fileName))
                    {
                        errMessage = "Content item without url or fileName.";
                        return false;
                    }
                    try
                    {
                        client.DownloadFile(url, Path.Combine(folder, fileName));
                    }
                    catch (WebException e)
                    {
                        errMessage = $"Download of {fileName} failed: {e.Message}";
                        application.WriteJournalComment("LoadAutodeskFamily: " + errMessage, true);
                        return false;
                    }
                    if (fileName.EndsWith(FamilyExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        filepath = Path.Combine(folder, fileName);
                    }
                }
            }
            if (string.IsNullOrEmpty(filepath))
            {
                errMessage = "The content holds no family file.";
                return false;
            }
            return true;
        }

        /// <summary>Loads one family file into the document in a transaction of its own; false when the document takes none.</summary>
        public static bool LoadFamily(Document document, string filepath)
        {
            using (var transaction = new Transaction(document, "Load Family"))
            {
                transaction.Start();
                bool loaded = document.LoadFamily(filepath, out Family family);
                transaction.Commit();
                return loaded;
            }
        }

        /// <summary>Loads every family file of the folder and its subfolders; the number loaded.</summary>
        public static int loadFamiliesInFolder(Document document, string folder)
        {
            if (!Directory.Exists(folder))
            {
                return 0;
            }
            return Directory.GetFiles(folder, "*" + FamilyExtension, SearchOption.AllDirectories).OrderBy(f => f).Count(f => LoadFamily(document, f));
        }

        public static void DeleteDownloadedContent(string folder)
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
