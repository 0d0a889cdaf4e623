/*
 * Keeps two remembered library paths in an XML file under the user's local application data
 * folder, at Autodesk\FormItConversion\RFAToAXMAddon.xml. Read loads the file with XmlSerializer,
 * or on first use creates the folder and writes defaults: an empty family path and a fixed content
 * path. Write overwrites the existing file.
 */
using System;
using System.IO;

namespace RFAToAXMAddon
{
    using System.Xml.Serialization;

    class ConfigurationHelper
    {
        /// <summary>
        /// Rebuilt on every access; Read and Write resolve to the same path.
        /// </summary>
        private static string UserLocalConfigFilePath
        {
            get
            {
                string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                var autodesk = Path.Combine(localApp, "Autodesk");
                var root = Path.Combine(autodesk, "FormItConversion");
                return Path.Combine(root, "RFAToAXMAddon.xml");
            }
        }

        public static RecentPaths Read()
        {
            RecentPaths recentPaths = null;
            if (File.Exists(UserLocalConfigFilePath))
            {
                recentPaths = PersistableObject.Load<RecentPaths>(UserLocalConfigFilePath);
            }
            else
            {
                recentPaths = new RecentPaths();
                recentPaths.FamilyLibraryPath = string.Empty;
                recentPaths.ContentLibraryPath = @"C:\FormIt360\Contents";
                // Create opens with FileMode.CreateNew, which throws if the file exists, so it is
                // reached only after File.Exists returned false.
                recentPaths.Create<RecentPaths>(UserLocalConfigFilePath);
            }
            return recentPaths;
        }

        /// <summary>
        /// Save opens with FileMode.Truncate, which throws if the file does not exist, so the file
        /// must already exist, for example from an earlier Read.
        /// </summary>
        public static void Write(RecentPaths recentPaths)
        {
            recentPaths.Save<RecentPaths>(UserLocalConfigFilePath);
        }
    }

    [Serializable]
    public class RecentPaths : PersistableObject
    {
        public string FamilyLibraryPath { get; set; }
        public string ContentLibraryPath { get; set; }
    }

    public class PersistableObject
    {
        /// <summary>
        /// Deserializes the whole file as T and throws if the file is missing or unreadable.
        /// </summary>
        public static T Load<T>(string fileName)
            where T : PersistableObject, new()
        {
            T obj = default(T);
            using (FileStream fs = File.OpenRead(fileName))
            {
                obj = new XmlSerializer(typeof(T)).Deserialize(fs) as T;
            }
            return obj;
        }

        public void Save<T>(string fileName) where T : PersistableObject
        {
            // Truncate empties the existing file before writing, so a shorter document leaves no
            // old bytes behind.
            using (FileStream fs = new FileStream(fileName, FileMode.Truncate))
            {
                new XmlSerializer(typeof(T)).Serialize(fs, this);
            }
        }

        /// <summary>
        /// Creates the directory chain if needed, then writes this object to a file that must not
        /// exist yet.
        /// </summary>
        public void Create<T>(string fileName) where T : PersistableObject
        {
            string dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (FileStream fs = new FileStream(fileName, FileMode.CreateNew))
            {
                new XmlSerializer(typeof(T)).Serialize(fs, this);
            }
        }
    }
}
