// Stand-in for the steel modelling libraries: one of the standard countersink angles a hole's dialog offers.
namespace Autodesk.AdvanceSteel.Connection
{
    public class AngleData
    {
        public AngleData(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        /// <summary>The angle in radians.</summary>
        public double Value { get; }
    }
}
