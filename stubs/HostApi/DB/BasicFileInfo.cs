// Stand-in for the host's API: what a model file says about itself without opening it: its model and the central
// version it was last synchronized with (the stand-in's local copy of a cloud model holds these as key=value lines).
using System;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BasicFileInfo
    {
        public Guid ModelIdentity { get; private set; }
        public int LatestCentralVersion { get; private set; }
        public Guid LatestCentralEpisodeGUID { get; private set; }

        /// <summary>The model and the central version the file holds.</summary>
        public DocumentVersion GetDocumentVersion() => new DocumentVersion(ModelIdentity, LatestCentralVersion);

        public static BasicFileInfo Extract(string file)
        {
            if (!File.Exists(file))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException($"'{file}' does not exist.");
            }
            var values = File.ReadAllLines(file).Select(line => line.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            return new BasicFileInfo
            {
                ModelIdentity = Guid.Parse(values["modelIdentity"]),
                LatestCentralVersion = int.Parse(values["latestCentralVersion"]),
                LatestCentralEpisodeGUID = Guid.Parse(values["latestCentralEpisode"]),
            };
        }
    }
}
