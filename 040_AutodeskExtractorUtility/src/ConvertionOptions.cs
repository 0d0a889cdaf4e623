using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// The options of one conversion, handed to each extractor client on its command line.
    /// </summary>
    public class ConvertionOptions
    {
        public const int DEFAULT_SVF_GEOMETRYPACK_SIZE = 1024 * 1024;
        public const bool DEFAULT_EXPORTINSTANCEOF = false;
        public const string DEFAULT_RASTERQUALITYTYPE2D = "Medium";

        /// <summary>
        /// The pipe of client N, which the parent serves and the client connects to.
        /// </summary>
        public const string IPC_PIPE_TEMPLATE = "RevitExtractorPipe_{0}";

        public static readonly string DEFAULT_LOG_PATH = Path.Combine(Path.GetTempPath(), "RevitExtractorLogs");

        /// <summary>
        /// The model as given; with several processes each client but the first opens its own copy (RvtPath).
        /// </summary>
        public string OriginalRvtPath { get; set; }
        public string RvtPath { get; set; }
        public string indexJsonFile { get; set; }
        public string Output { get; set; }
        public string OutputRoot { get; set; }
        public string RCEPath { get; set; }
        public string LogPath { get; set; }
        public string JournalPath { get; set; }
        public string TempRoot { get; set; }
        public string DocGUID { get; set; }
        public bool IsCloudModel { get; set; }
        public bool Export2D { get; set; }
        public bool Svf { get; set; }
        public int SvfGeometryPackSize { get; set; } = DEFAULT_SVF_GEOMETRYPACK_SIZE;
        public string RvtLanguage { get; set; }
        public int fileSavedVersion { get; set; }
        public bool ExportInstanceofAttribute { get; set; } = DEFAULT_EXPORTINSTANCEOF;
        public string RasterImageType { get; set; } = DEFAULT_RASTERQUALITYTYPE2D;
        public int ProcessNum { get; set; } = 1;
        public int ClientType { get; set; }
        public int RevitExtractorProcessId { get; set; }

        /// <summary>
        /// The client's command line: each option set as -Name="value".
        /// </summary>
        public override string ToString()
        {
            var commandLine = new StringBuilder();
            foreach (var property in GetType().GetProperties().Where(p => p.GetValue(this) != null))
            {
                var value = System.Convert.ToString(property.GetValue(this), CultureInfo.InvariantCulture);
                commandLine.Append($" -{property.Name}=\"{value}\"");
            }
            return commandLine.ToString().Trim();
        }
    }
}
