// Stand-in for the host's API: a rebar cover setting.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarCoverType : Element
    {
        public RebarCoverType(Document document) : base(document) { }

        public double CoverDistance
        {
            get => ParameterValues.TryGetValue(nameof(CoverDistance), out var value) ? System.Convert.ToDouble(value) : 0.0;
            set => ParameterValues[nameof(CoverDistance)] = value;
        }
    }
}
