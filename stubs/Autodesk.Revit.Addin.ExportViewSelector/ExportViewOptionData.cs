// Stand-in for the host's export view selector library: the export view options a model holds, and the version they were written in.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Addin.ExportViewSelector
{
    public class ExportViewOptionData
    {
        public ExportViewOptionData(int majorVersion, int minorVersion, IList<View> exportViews)
        {
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            ExportViews = exportViews;
        }

        public int MajorVersion { get; }
        public int MinorVersion { get; }
        /// <summary>The views to publish, as the first version kept them (one list, no sets).</summary>
        public IList<View> ExportViews { get; }
    }
}
