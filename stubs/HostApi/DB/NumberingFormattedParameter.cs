// Stand-in for the host's API: one piece of a numbering schema's label, a parameter's value between a prefix and a suffix.
namespace Autodesk.Revit.DB
{
    public class NumberingFormattedParameter
    {
        private NumberingParameter m_parameter;

        public string Prefix { get; set; } = string.Empty;
        public string SampleValue { get; set; } = string.Empty;
        public string Suffix { get; set; } = string.Empty;
        public string Separator { get; set; } = string.Empty;

        public NumberingParameter GetParameter() => m_parameter;

        public void SetParameter(NumberingParameter parameter) => m_parameter = parameter;
    }
}
