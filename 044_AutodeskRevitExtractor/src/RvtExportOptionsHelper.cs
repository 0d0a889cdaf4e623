/*
 * Builds client options from a submitted job: paths are copied as they are, and each named
 * parameter is converted to its default's type, or the default is used when it is absent.
 */
using System;
using System.Linq;
using Autodesk.ExtractorUtility;

namespace Autodesk.RevitExtractor
{
    /// <summary>
    /// Turns a submitted job into the options its clients run with.
    /// </summary>
    public static class RvtExportOptionsHelper
    {
        public static ConvertionOptions BuildFrom(SubmitJobMsg job)
        {
            // With no inputs First throws; both the original and the working path start as the
            // first input's path.
            var rvtPath = job.Inputs.First().Path;
            return new ConvertionOptions
            {
                OriginalRvtPath = rvtPath,
                RvtPath = rvtPath,
                indexJsonFile = job.IndexJsonFile,
                Output = job.Output,
                OutputRoot = job.OutputRoot,
                RCEPath = job.RCEPath,
                LogPath = job.LogPath,
                IsCloudModel = Parameter(job, "isCloudModel", false),
                Export2D = Parameter(job, "export2D", false),
                Svf = Parameter(job, "svf", false),
                SvfGeometryPackSize = Parameter(job, "svfGeometryPackSize", ConvertionOptions.DEFAULT_SVF_GEOMETRYPACK_SIZE),
                RvtLanguage = Parameter(job, "rvtlanguage", string.Empty),
                fileSavedVersion = Parameter(job, "fileSavedVersion", 0),
                ExportInstanceofAttribute = Parameter(job, "exportInstanceofAttribute", ConvertionOptions.DEFAULT_EXPORTINSTANCEOF),
                RasterImageType = Parameter(job, "rasterImageType", ConvertionOptions.DEFAULT_RASTERQUALITYTYPE2D),
            };
        }

        /// <summary>
        /// T comes from the default, e.g. 0 makes int. An absent key or null value gives the
        /// default; "2" converts to 2 and "true" to true, culture-invariantly. An unconvertible
        /// value throws.
        /// </summary>
        private static T Parameter<T>(SubmitJobMsg job, string name, T defaultValue)
        {
            return job.Parameters.TryGetValue(name, out var value) && value != null
                ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                : defaultValue;
        }
    }
}
