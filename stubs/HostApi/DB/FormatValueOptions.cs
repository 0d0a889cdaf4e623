// Stand-in for the host's API: options of one formatting call: the unit symbol and format options to use.
namespace Autodesk.Revit.DB
{
    public class FormatValueOptions
    {
        private FormatOptions m_formatOptions;

        public bool AppendUnitSymbol { get; set; }

        public void SetFormatOptions(FormatOptions formatOptions) => m_formatOptions = new FormatOptions(formatOptions);

        public FormatOptions GetFormatOptions() => m_formatOptions;
    }
}
