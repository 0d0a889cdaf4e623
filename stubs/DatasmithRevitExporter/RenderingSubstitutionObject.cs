// Stand-in for the outside exporter library: one asset of the visualisation program's library that a family type can be rendered as.
using System;

namespace DatasmithRevitExporter
{
    public class RenderingSubstitutionObject
    {
        public RenderingSubstitutionObject(Guid guid, string name, string path)
        {
            Guid = guid;
            Name = name;
            Path = path;
        }

        public Guid Guid { get; }
        public string Name { get; }

        /// <summary>The asset's library folder, "/"-separated from the library's root ("/TXT_Objects/TXT_Home").</summary>
        public string Path { get; }
    }
}
