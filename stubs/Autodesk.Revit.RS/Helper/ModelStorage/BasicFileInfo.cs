// Stand-in for the cloud model server's client-server library: what a model file built from cloud data says about itself. The
// stand-in's model file (see RvtFile) holds it as key=value lines in its entry "BasicFileInfo".
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.ModelStorage
{
    public class BasicFileInfo
    {
        public const string EntryName = "BasicFileInfo";

        public DataFormatVersion Version { get; set; }

        /// <summary>The file's basic information, or null when the file has none.</summary>
        public static BasicFileInfo ReadFromRVTFile(DataFormatVersion version, string path)
        {
            using (var archive = ZipFile.OpenRead(path))
            {
                var entry = archive.GetEntry(EntryName);
                if (entry == null)
                    return null;
                using (var reader = new StreamReader(entry.Open()))
                {
                    var values = reader.ReadToEnd().Split('\n').Select(line => line.Trim().Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
                    if (!values.ContainsKey("modelIdentity"))
                        return new BasicFileInfo { Version = version };
                    return new BasicFileInfoAtModelIdentity
                    {
                        Version = version,
                        Identity = new ModelIdentity(new GUIDValue(Guid.Parse(values["modelIdentity"]))),
                        LatestCentralVersion = int.Parse(values["latestCentralVersion"]),
                        LatestCentralEpisodeGUID = new GUIDValue(Guid.Parse(values["latestCentralEpisode"])),
                    };
                }
            }
        }
    }
}
