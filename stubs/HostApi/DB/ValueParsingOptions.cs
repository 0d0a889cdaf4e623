// Stand-in for the host's API: options of one parsing call: which values it accepts.
namespace Autodesk.Revit.DB
{
    public class ValueParsingOptions
    {
        public AllowedValues AllowedValues { get; set; } = AllowedValues.All;
    }
}
