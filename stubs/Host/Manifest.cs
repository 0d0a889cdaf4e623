// Stand-in for the host CAD program: one entry of an add-in manifest (.addin), in its plainest form.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Host
{
    public class Manifest
    {
        public string Type { get; private set; }
        public string Name { get; private set; }
        public string Assembly { get; private set; }
        public string FullClassName { get; private set; }
        public string AddInId { get; private set; }
        public string VendorId { get; private set; }
        public string File { get; private set; }

        /// <summary>Reads every entry of every .addin file in the folder, in file-name order.</summary>
        public static IList<Manifest> ReadFolder(string folder) =>
            Directory.GetFiles(folder, "*.addin").OrderBy(path => path).SelectMany(Read).ToList();

        /// <summary>Reads the manifests that a bundle's PackageContents.xml names (its components' .addin modules).</summary>
        public static IEnumerable<Manifest> ReadPackageContents(string path) =>
            XDocument.Load(path).Descendants("ComponentEntry").Select(entry => (string)entry.Attribute("ModuleName"))
                .Where(module => module != null && module.EndsWith(".addin", System.StringComparison.OrdinalIgnoreCase))
                .SelectMany(module => Read(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), module))).ToList();

        public static IEnumerable<Manifest> Read(string path) =>
            XDocument.Load(path).Root.Elements("AddIn").Select(addIn => new Manifest
            {
                Type = (string)addIn.Attribute("Type") ?? "Application",
                Name = (string)addIn.Element("Name") ?? (string)addIn.Element("FullClassName"),
                Assembly = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), ((string)addIn.Element("Assembly")).Trim()),
                FullClassName = ((string)addIn.Element("FullClassName")).Trim(),
                AddInId = (string)addIn.Element("AddInId"),
                VendorId = (string)addIn.Element("VendorId"),
                File = path,
            });
    }
}
