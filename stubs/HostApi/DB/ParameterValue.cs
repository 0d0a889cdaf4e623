// Stand-in for the host's API: the value of a parameter, apart from any element.
namespace Autodesk.Revit.DB
{
    public class ParameterValue
    {
        public ParameterValue(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
