// Stand-in for the host's API: a parameter value of type double.
namespace Autodesk.Revit.DB
{
    public class DoubleParameterValue : ParameterValue
    {
        public DoubleParameterValue() : base(default(double)) { }
        public DoubleParameterValue(double value) : base(value) { }

        public new double Value { get => (double)base.Value; set => base.Value = value; }
    }
}
