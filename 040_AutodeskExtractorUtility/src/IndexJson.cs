using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Autodesk.ExtractorUtility
{
    /// <summary>
    /// The extraction's input description (index.json beside the output folder): what to export and, for a cloud
    /// model, where it comes from.
    /// </summary>
    public class IndexJson
    {
        /// <summary>
        /// The file this index was read from.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; private set; }

        public bool Has2DViewing { get; set; }

        public bool Has3DViewing { get; set; }

        /// <summary>
        /// The input came as a zip of the model and its links.
        /// </summary>
        public bool IsZipped { get; set; }

        /// <summary>
        /// The model files of the job (the seed and its linked models) by path.
        /// </summary>
        public Dictionary<string, string> XrefMap { get; set; }

        public PropertyDbStorageType PropertyDbStorageType { get; set; }

        public string Region { get; set; }

        public string LineageUrn { get; set; }

        public string ProjectId { get; set; }

        /// <summary>
        /// The export formats the job asks for.
        /// </summary>
        public List<string> ExportFormats { get; set; } = new List<string>();

        public bool IsExportFormatEnabled(string exportFormat)
        {
            return ExportFormats?.Any(f => string.Equals(f, exportFormat, StringComparison.OrdinalIgnoreCase)) ?? false;
        }

        public static IndexJson LoadFrom(string filePath)
        {
            var indexJson = JsonSerializer.Parse<IndexJson>(System.IO.File.ReadAllText(filePath));
            if (indexJson != null)
            {
                indexJson.FilePath = filePath;
            }
            return indexJson;
        }

        public override string ToString()
        {
            return JsonSerializer.Stringify(this);
        }
    }
}
