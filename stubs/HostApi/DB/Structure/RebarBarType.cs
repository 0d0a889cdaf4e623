// Stand-in for the host's API: a rebar bar type with its lap and stagger lengths per splice type and its crank dimensions per crank type.
// Kept in the model as parameters: BarNominalDiameter; per splice type "LapLength.<id>", "StaggerLength.<id>", "AutoLap.<id>",
// "AutoStagger.<id>"; per crank type "CrankOffset.<id>", "CrankRatio.<id>", "CrankLength.<id>", "AutoCrank.<id>" (auto unless 0).
// Auto values follow the type's multipliers: lap = REBAR_SPLICE_LENGTH_MULT x bar diameter, stagger = REBAR_SPLICE_STAGGER_MULT x lap;
// a crank's offset and length are the crank type's "CrankOffsetMultiplier" and "CrankLengthMultiplier" x bar diameter, its ratio its "CrankRatio".
// A crank climbs its offset over ratio x offset (its angled part) and runs straight for the rest of its length.
using System;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>
    /// Takes lap, stagger and crank dimensions from the splice or crank type's multipliers while
    /// auto is on, and from the bar type's own stored values otherwise; a missing multiplier counts
    /// as 1. Turning auto off first copies the dimensions then in effect into the stored values.
    /// Every setter except the diameter's goes through Set, which needs an open transaction.
    /// </summary>
    public class RebarBarType : Element
    {
        public RebarBarType(Document document) : base(document) { }

        public double BarNominalDiameter
        {
            get => Get(nameof(BarNominalDiameter));
            // This setter writes without the transaction check the other setters make, whereas
            // Revit throws when an element is changed outside a transaction.
            set => ParameterValues[nameof(BarNominalDiameter)] = value;
        }

        public bool GetAutoCalculatedLapLength(ElementId spliceTypeId) => IsAuto("AutoLap", spliceTypeId);

        public void SetAutoCalculatedLapLength(ElementId spliceTypeId, bool autoCalculated) => SetAuto("AutoLap", spliceTypeId, autoCalculated, () => SetLapLength(spliceTypeId, GetLapLength(spliceTypeId)));

        public double GetLapLength(ElementId spliceTypeId) => GetAutoCalculatedLapLength(spliceTypeId)
            ? Multiplier(spliceTypeId, BuiltInParameter.REBAR_SPLICE_LENGTH_MULT.ToString()) * BarNominalDiameter : Get("LapLength." + spliceTypeId);

        public void SetLapLength(ElementId spliceTypeId, double lapLength) => Set("LapLength." + spliceTypeId, lapLength);

        public bool GetAutoCalculatedStaggerLength(ElementId spliceTypeId) => IsAuto("AutoStagger", spliceTypeId);

        public void SetAutoCalculatedStaggerLength(ElementId spliceTypeId, bool autoCalculated) =>
            SetAuto("AutoStagger", spliceTypeId, autoCalculated, () => SetStaggerLength(spliceTypeId, GetStaggerLength(spliceTypeId)));

        public double GetStaggerLength(ElementId spliceTypeId) => GetAutoCalculatedStaggerLength(spliceTypeId)
            ? Multiplier(spliceTypeId, BuiltInParameter.REBAR_SPLICE_STAGGER_MULT.ToString()) * GetLapLength(spliceTypeId) : Get("StaggerLength." + spliceTypeId);

        public void SetStaggerLength(ElementId spliceTypeId, double staggerLength) => Set("StaggerLength." + spliceTypeId, staggerLength);

        public bool GetAutoCalculatedCrank(ElementId crankTypeId) => IsAuto("AutoCrank", crankTypeId);

        /// <summary>Turning auto off keeps the dimensions the crank has.</summary>
        public void SetAutoCalculatedCrank(ElementId crankTypeId, bool autoCalculated) => SetAuto("AutoCrank", crankTypeId, autoCalculated, () =>
        {
            Set("CrankOffset." + crankTypeId, GetCrankOffsetLength(crankTypeId));
            Set("CrankRatio." + crankTypeId, GetCrankRatio(crankTypeId));
            Set("CrankLength." + crankTypeId, GetCrankLength(crankTypeId));
        });

        public double GetCrankOffsetLength(ElementId crankTypeId) => Crank(crankTypeId, "CrankOffset", "CrankOffsetMultiplier") * (GetAutoCalculatedCrank(crankTypeId) ? BarNominalDiameter : 1.0);
        public double GetCrankRatio(ElementId crankTypeId) => Crank(crankTypeId, "CrankRatio", "CrankRatio");
        public double GetCrankLength(ElementId crankTypeId) => Crank(crankTypeId, "CrankLength", "CrankLengthMultiplier") * (GetAutoCalculatedCrank(crankTypeId) ? BarNominalDiameter : 1.0);
        public double GetCrankAngledLength(ElementId crankTypeId) => GetCrankOffsetLength(crankTypeId) * Math.Sqrt(1.0 + GetCrankRatio(crankTypeId) * GetCrankRatio(crankTypeId));
        public double GetCrankStraightLength(ElementId crankTypeId) => GetCrankLength(crankTypeId) - GetCrankRatio(crankTypeId) * GetCrankOffsetLength(crankTypeId);

        public bool CanCrankParametersBeComputedUsingCrankRatio(ElementId crankTypeId, double crankRatio) =>
            crankRatio > 0 && Fits(GetCrankLength(crankTypeId), crankRatio, GetCrankOffsetLength(crankTypeId));

        public bool CanCrankParametersBeComputedUsingCrankAngledLength(ElementId crankTypeId, double angledLength) =>
            angledLength > GetCrankOffsetLength(crankTypeId) && Fits(GetCrankLength(crankTypeId), RatioOfAngled(crankTypeId, angledLength), GetCrankOffsetLength(crankTypeId));

        public bool CanCrankParametersBeComputedUsingCrankStraightLength(ElementId crankTypeId, double straightLength) =>
            straightLength > 0 && straightLength < GetCrankLength(crankTypeId);

        public bool CanCrankParametersBeComputedUsingCrankOffsetLength(ElementId crankTypeId, double offsetLength) =>
            offsetLength > 0 && Fits(GetCrankLength(crankTypeId), GetCrankRatio(crankTypeId), offsetLength);

        public void SetCrankRatio(ElementId crankTypeId, double crankRatio) => SetCrank(crankTypeId, "CrankRatio", crankRatio, CanCrankParametersBeComputedUsingCrankRatio(crankTypeId, crankRatio));

        public void SetCrankAngledLength(ElementId crankTypeId, double angledLength) =>
            SetCrank(crankTypeId, "CrankRatio", RatioOfAngled(crankTypeId, angledLength), CanCrankParametersBeComputedUsingCrankAngledLength(crankTypeId, angledLength));

        public void SetCrankStraightLength(ElementId crankTypeId, double straightLength) =>
            SetCrank(crankTypeId, "CrankRatio", (GetCrankLength(crankTypeId) - straightLength) / GetCrankOffsetLength(crankTypeId),
                CanCrankParametersBeComputedUsingCrankStraightLength(crankTypeId, straightLength));

        public void SetCrankOffsetLength(ElementId crankTypeId, double offsetLength) =>
            SetCrank(crankTypeId, "CrankOffset", offsetLength, CanCrankParametersBeComputedUsingCrankOffsetLength(crankTypeId, offsetLength));

        public void SetCrankLength(ElementId crankTypeId, double length) => SetCrank(crankTypeId, "CrankLength", length, length > 0);

        private static bool Fits(double length, double ratio, double offset) => length - ratio * offset > 0;

        private double RatioOfAngled(ElementId crankTypeId, double angledLength)
        {
            var offset = GetCrankOffsetLength(crankTypeId);
            return Math.Sqrt(Math.Max(0.0, angledLength * angledLength / (offset * offset) - 1.0));
        }

        private void SetCrank(ElementId crankTypeId, string name, double value, bool valid)
        {
            if (!valid)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The crank dimensions can't be computed from this value.");
            }
            Set(name + "." + crankTypeId, value);
        }

        /// <summary>A crank dimension: the crank type's multiplier when auto, else the bar type's own value.</summary>
        private double Crank(ElementId crankTypeId, string name, string multiplier) =>
            GetAutoCalculatedCrank(crankTypeId) ? Multiplier(crankTypeId, multiplier) : Get(name + "." + crankTypeId);

        private double Multiplier(ElementId typeId, string name) =>
            Document.GetElement(typeId)?.ParameterStore.TryGetValue(name, out var value) == true ? Convert.ToDouble(value) : 1.0;

        private bool IsAuto(string name, ElementId typeId) => !ParameterValues.TryGetValue(name + "." + typeId, out var value) || Convert.ToInt32(value) != 0;

        private void SetAuto(string name, ElementId typeId, bool autoCalculated, Action keepValues)
        {
            if (!autoCalculated && IsAuto(name, typeId))
            {
                keepValues();
            }
            Set(name + "." + typeId, autoCalculated ? 1 : 0);
        }

        private double Get(string name) => ParameterValues.TryGetValue(name, out var value) && value != null ? Convert.ToDouble(value) : 0.0;

        private void Set(string name, object value)
        {
            if (!Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            ParameterValues[name] = value;
        }
    }
}
