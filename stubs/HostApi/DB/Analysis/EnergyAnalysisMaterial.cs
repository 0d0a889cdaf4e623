// Stand-in for the host's API: a material of a construction's layers; its values are its parameters, in the host's internal units.
namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisMaterial : Element
    {
        public EnergyAnalysisMaterial(Document document) : base(document)
        {
        }

        public string MaterialName => LookupParameter(nameof(MaterialName))?.AsString() ?? Name;
        public double Thickness => Value(nameof(Thickness));
        public double ThermalResistance => Value(nameof(ThermalResistance));
        public double ThermalConductivity => Value(nameof(ThermalConductivity));
        public double SpecificHeatCapacity => Value(nameof(SpecificHeatCapacity));
        public double Density => Value(nameof(Density));

        private double Value(string name) => LookupParameter(name)?.AsDouble() ?? 0.0;
    }
}
