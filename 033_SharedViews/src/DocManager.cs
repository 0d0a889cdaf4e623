using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace SharedViews
{
    /// <summary>The model's files for a shared view: a copy in a temporary folder, and the kinds of model that can't be shared.</summary>
    internal static class DocManager
    {
        /// <summary>
        /// Copies the saved model into a new temporary folder; returns the folder and the copy. The extraction writes under the
        /// folder, and the folder is deleted with everything in it once the upload ends.
        /// </summary>
        public static Tuple<string, string> PrepareDataFiles(Document document)
        {
            string folder = Path.Combine(Path.GetTempPath(), "SharedViews", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string mainFile = Path.Combine(folder, Path.GetFileName(document.PathName));
            File.Copy(document.PathName, mainFile);
            return Tuple.Create(folder, mainFile);
        }

        /// <summary>A workshared model whose central model is on the on-premises model server.</summary>
        public static bool IsRevitServerCentralFile(Document document)
        {
            return document.IsWorkshared && document.GetWorksharingCentralModelPath().ServerPath;
        }

        /// <summary>A model that links a model from the on-premises model server (an RSN:// path).</summary>
        public static bool HasLinkFileFromRevitServer(Document document)
        {
            return document.AllElements.OfType<RevitLinkType>()
                .Select(link => link.GetExternalResourceReference(null))
                .Any(reference => reference.GetReferenceInformation().Values.Any(value => value.StartsWith("RSN://", StringComparison.OrdinalIgnoreCase)));
        }

        public static void SafeDeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception e)
            {
                Utility.LogJournal("SharedViews could not delete " + folder + ": " + e.Message);
            }
        }
    }
}
