// Stand-in for the host's API: one parameter of an element, read and written through the element's store.
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Reads and writes the element's value store by parameter name. Unlike Revit, every parameter
    /// reports writable, and each Set stores any value type and returns true. AsValueString gives
    /// the raw value's ToString with no unit formatting.
    /// </summary>
    public class Parameter
    {
        private readonly Element m_element;

        internal Parameter(Element element, string name)
        {
            m_element = element;
            Definition = new Definition(name);
        }

        public Definition Definition { get; }
        public Element Element => m_element;
        public bool IsReadOnly => false;
        public bool HasValue => m_element.ParameterValues.TryGetValue(Definition.Name, out var value) && value != null;

        public StorageType StorageType
        {
            get
            {
                m_element.ParameterValues.TryGetValue(Definition.Name, out var value);
                switch (value)
                {
                    case double _: return StorageType.Double;
                    case int _: case long _: case bool _: return StorageType.Integer;
                    case ElementId _: return StorageType.ElementId;
                    case string _: return StorageType.String;
                    default: return StorageType.None;
                }
            }
        }

        private object Value => m_element.ParameterValues.TryGetValue(Definition.Name, out var value) ? value : null;

        public double AsDouble() => Value is double d ? d : System.Convert.ToDouble(Value ?? 0.0);
        public int AsInteger() => Value is bool b ? (b ? 1 : 0) : System.Convert.ToInt32(Value ?? 0);
        public string AsString() => Value as string;
        public string AsValueString() => Value?.ToString();
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;

        public bool Set(double value) { m_element.ParameterValues[Definition.Name] = value; return true; }
        public bool Set(int value) { m_element.ParameterValues[Definition.Name] = value; return true; }
        public bool Set(string value) { m_element.ParameterValues[Definition.Name] = value; return true; }
        public bool Set(ElementId value) { m_element.ParameterValues[Definition.Name] = value; return true; }
        /// <summary>The parameter's id: its built-in parameter when it has one, else a number derived from its name.</summary>
        public ElementId Id => System.Enum.TryParse(Definition.Name, out BuiltInParameter builtIn) ? new ElementId(builtIn) : new ElementId((long)Definition.Name.GetHashCode());
    }
}
