// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): an item to translate, its output format and folder.
using System.Collections.Generic;

namespace Autodesk.DesktopConnector.API
{
    public class TranslationItem
    {
        public TranslationItem(ItemId id, string format, KeyValuePair<string, string>[] parameters, string outputPath)
        {
            Id = id;
            Format = format;
            Parameters = parameters;
            OutputPath = outputPath;
        }

        public ItemId Id { get; }
        public string Format { get; }
        public KeyValuePair<string, string>[] Parameters { get; }
        public string OutputPath { get; }
    }
}
