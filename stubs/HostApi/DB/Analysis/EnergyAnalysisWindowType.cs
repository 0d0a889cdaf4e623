// Stand-in for the host's API: the window type of an analytical opening; its values are its parameters.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class EnergyAnalysisWindowType : Element
    {
        public EnergyAnalysisWindowType(Document document) : base(document)
        {
        }

        public string WindowTypeName => LookupParameter(nameof(WindowTypeName))?.AsString() ?? Name;
        public double HeatTransferCoefficient => LookupParameter(nameof(HeatTransferCoefficient))?.AsDouble() ?? double.NaN;
        public double SolarHeatGainCoefficient => LookupParameter(nameof(SolarHeatGainCoefficient))?.AsDouble() ?? double.NaN;
        public double Transmittance => LookupParameter(nameof(Transmittance))?.AsDouble() ?? double.NaN;

        /// <summary>Solar heat gain by angle of incidence in degrees: the parameter's "angle:value" pairs, apart by ",".</summary>
        public IDictionary<double, double> GetSolarHeatGainCoefficientsForSolarIndicientAngles() =>
            (LookupParameter("SolarHeatGainCoefficients")?.AsString() ?? string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(':').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .ToDictionary(pair => pair[0], pair => pair[1]);
    }
}
