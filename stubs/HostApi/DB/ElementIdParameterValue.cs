// Stand-in for the host's API: a parameter value of type ElementId.
namespace Autodesk.Revit.DB
{
    public class ElementIdParameterValue : ParameterValue
    {
        public ElementIdParameterValue() : base(ElementId.InvalidElementId) { }
        public ElementIdParameterValue(ElementId value) : base(value) { }

        public new ElementId Value { get => (ElementId)base.Value; set => base.Value = value; }
    }
}
