// Stand-in for the host's API: the value of a parameter, apart from any element.
namespace Autodesk.Revit.DB
{
    public class ParameterValue : System.IDisposable
    {
        public ParameterValue(object value)
        {
            Value = value;
        }

        public object Value { get; protected set; }
        public ParameterValue Copy() => (ParameterValue)MemberwiseClone();
        public void Dispose() { }
    }
}
