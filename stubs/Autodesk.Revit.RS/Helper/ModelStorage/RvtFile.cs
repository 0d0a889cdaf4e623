// Stand-in for the cloud model server's client-server library: builds a model file from a folder of downloaded data parts. The
// host's file format can't be had: the stand-in's model file is a zip archive with one entry a data part (named as its file)
// and the entry "BasicFileInfo", which takes the central version from the downloaded part of that name (key=value lines
// latestCentralVersion, latestCentralEpisode) and adds the file's own model identity.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    public static class RvtFile
    {
        public static void GenerateRvtFile(string resourcesPath, DataFormatVersion version, string rvtPath, ModelIdentity fileIdentity, ModelIdentity centralIdentity, bool isLocal)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(rvtPath));
            if (File.Exists(rvtPath))
                File.Delete(rvtPath);
            using (var archive = ZipFile.Open(rvtPath, ZipArchiveMode.Create))
            {
                AddParts(archive, resourcesPath);
                WriteBasicFileInfo(archive, resourcesPath, fileIdentity.IdentityGUID.GUID.ToString());
            }
        }

        /// <summary>Replaces the parts that were downloaded again, drops the deleted ones and takes the new central version.</summary>
        public static void UpdateRvtFile(string resourcesPath, DataFormatVersion version, string rvtPath, IEnumerable<string> deletedResources)
        {
            using (var archive = ZipFile.Open(rvtPath, ZipArchiveMode.Update))
            {
                var identity = BasicFileInfoValue(archive.GetEntry(BasicFileInfo.EntryName)?.Open(), "modelIdentity");
                var replaced = new HashSet<string>(Directory.GetFiles(resourcesPath).Select(Path.GetFileName).Concat(deletedResources)) { BasicFileInfo.EntryName };
                foreach (var entry in archive.Entries.Where(e => replaced.Contains(e.FullName)).ToList())
                    entry.Delete();
                AddParts(archive, resourcesPath);
                WriteBasicFileInfo(archive, resourcesPath, identity);
            }
        }

        private static void AddParts(ZipArchive archive, string resourcesPath)
        {
            foreach (var file in Directory.GetFiles(resourcesPath).Where(f => Path.GetFileName(f) != BasicFileInfo.EntryName))
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
        }

        private static void WriteBasicFileInfo(ZipArchive archive, string resourcesPath, string identity)
        {
            string downloaded = Path.Combine(resourcesPath, BasicFileInfo.EntryName);
            using (var writer = new StreamWriter(archive.CreateEntry(BasicFileInfo.EntryName).Open()))
            {
                writer.WriteLine("modelIdentity=" + identity);
                writer.WriteLine("latestCentralVersion=" + (BasicFileInfoValue(File.Exists(downloaded) ? File.OpenRead(downloaded) : null, "latestCentralVersion") ?? "-1"));
                writer.WriteLine("latestCentralEpisode=" + (BasicFileInfoValue(File.Exists(downloaded) ? File.OpenRead(downloaded) : null, "latestCentralEpisode") ?? System.Guid.Empty.ToString()));
            }
        }

        private static string BasicFileInfoValue(Stream stream, string key)
        {
            if (stream == null)
                return null;
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd().Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith(key + "=")).Select(line => line.Substring(key.Length + 1)).FirstOrDefault();
        }
    }
}
