// Stand-in for the outside exporter library: one installed version of the visualisation program the direct link talks to.
namespace DatasmithRevitExporter
{
    public class TMVersion
    {
        public TMVersion(string version, string exePath)
        {
            Version = version;
            ExePath = exePath;
        }

        public string Version { get; }
        public string ExePath { get; }

        /// <summary>The program's name, as its executable is named.</summary>
        public string Product => System.IO.Path.GetFileNameWithoutExtension(ExePath);
    }
}
