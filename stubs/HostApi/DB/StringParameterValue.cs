// Stand-in for the host's API: a parameter value of type string.
namespace Autodesk.Revit.DB
{
    public class StringParameterValue : ParameterValue
    {
        public StringParameterValue() : base(default(string)) { }
        public StringParameterValue(string value) : base(value) { }

        public new string Value { get => (string)base.Value; set => base.Value = value; }
    }
}
