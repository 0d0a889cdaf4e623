// Stand-in for the outside exporter library: the assets of the visualisation program's library, read from its library folder
// (one file an asset, in folders by kind); an asset's id is derived from its place in the library, so it stays the same.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DatasmithRevitExporter
{
    public class RenderingSubstitutionData
    {
        public RenderingSubstitutionData(string libraryPath)
        {
            TwinMotionLibPath = libraryPath;
            Data = Directory.Exists(libraryPath)
                ? Directory.GetFiles(libraryPath, "*", SearchOption.AllDirectories).Select(file => FromFile(libraryPath, file)).OrderBy(o => o.Path + "/" + o.Name).ToList()
                : new List<RenderingSubstitutionObject>();
        }

        public string TwinMotionLibPath { get; }
        public List<RenderingSubstitutionObject> Data { get; }

        public bool HasSubstitutionData() => Data.Count > 0;

        public RenderingSubstitutionObject GetObjectFromGuid(Guid guid) => Data.FirstOrDefault(o => o.Guid == guid);

        private static RenderingSubstitutionObject FromFile(string root, string file)
        {
            string relative = file.Substring(root.Length).Replace('\\', '/').TrimStart('/');
            string folder = "/" + Path.GetDirectoryName(relative).Replace('\\', '/');
            using (MD5 md5 = MD5.Create())
            {
                var guid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(relative)));
                return new RenderingSubstitutionObject(guid, Path.GetFileNameWithoutExtension(file), folder.TrimEnd('/'));
            }
        }
    }
}
