// Stand-in for the host's API: a parameter value of type int.
namespace Autodesk.Revit.DB
{
    public class IntegerParameterValue : ParameterValue
    {
        public IntegerParameterValue() : base(default(int)) { }
        public IntegerParameterValue(int value) : base(value) { }

        public new int Value { get => (int)base.Value; set => base.Value = value; }
    }
}
