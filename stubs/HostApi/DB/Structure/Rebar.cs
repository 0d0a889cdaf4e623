// Stand-in for the host's API: a rebar set. Its location is the centerline of its first bar; its bars stand along its distribution
// direction over its array length. Kept in the model as parameters: LayoutRule, NumberOfBarPositions, ArrayLength, MaxSpacing,
// DistributionDirection ("x,y,z"), ExcludedBars ("1,3"), MovedBars ("index:x,y,z;..."), SpliceAtStart/SpliceAtEnd and
// Constraint.<handle> (see RebarSplice and RebarConstraint).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class Rebar : Element
    {
        public Rebar(Document document) : base(document)
        {
            Category = document == null ? null : Category.GetCategory(document, BuiltInCategory.OST_Rebar);
        }

        public RebarLayoutRule LayoutRule
        {
            get => ParameterValues.TryGetValue(nameof(LayoutRule), out var value) ? (RebarLayoutRule)Enum.Parse(typeof(RebarLayoutRule), (string)value) : RebarLayoutRule.Single;
            private set => ParameterValues[nameof(LayoutRule)] = value.ToString();
        }

        /// <summary>A maximum spacing set has as many bars as its spacing fits in its length; a number-with-spacing set is as long as its bars need.</summary>
        public int NumberOfBarPositions
        {
            get
            {
                switch (LayoutRule)
                {
                    case RebarLayoutRule.Single: return 1;
                    case RebarLayoutRule.MaximumSpacing: return (int)Math.Ceiling(ArrayLength / MaxSpacing - 1e-9) + 1;
                    case RebarLayoutRule.MinimumClearSpacing: return (int)Math.Floor(ArrayLength / MaxSpacing + 1e-9) + 1;
                    default: return Convert.ToInt32(ParameterValues.TryGetValue(nameof(NumberOfBarPositions), out var value) ? value : 1);
                }
            }
            set
            {
                if (value < 1)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("A rebar set has at least one bar.");
                }
                ParameterValues[nameof(NumberOfBarPositions)] = value;
                if (LayoutRule == RebarLayoutRule.NumberWithSpacing)
                {
                    ArrayLength = (value - 1) * MaxSpacing;
                }
            }
        }

        public double MaxSpacing => Number(nameof(MaxSpacing));

        /// <summary>Stand-in plumbing: how far the last bar stands from the first.</summary>
        public double ArrayLength
        {
            get => Number(nameof(ArrayLength));
            private set => ParameterValues[nameof(ArrayLength)] = value;
        }

        /// <summary>Stand-in plumbing: the direction the bars are laid out in, the normal of the bars' plane.</summary>
        public XYZ DistributionDirection => ParameterValues.TryGetValue(nameof(DistributionDirection), out var value) ? ReadXYZ((string)value).Normalize() : XYZ.BasisY;

        /// <summary>Stand-in plumbing: the centerline of the first bar.</summary>
        public Curve BarCurve
        {
            get => ((LocationCurve)Location).Curve;
            internal set => Location = new LocationCurve(value);
        }

        public RebarShapeDrivenAccessor GetShapeDrivenAccessor() => new RebarShapeDrivenAccessor(this);

        public RebarConstraintsManager GetRebarConstraintsManager() => new RebarConstraintsManager(this);

        /// <summary>The bar's centerline as the first bar stands; <see cref="RebarShapeDrivenAccessor.GetBarPositionTransform"/> places it.</summary>
        public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius, MultiplanarOption multiplanarOption, int barPositionIndex)
        {
            CheckIndex(barPositionIndex);
            return new List<Curve> { BarCurve };
        }

        /// <summary>Stand-in plumbing: how far along the distribution direction a bar stands from the first.</summary>
        internal double Offset(int barPositionIndex)
        {
            CheckIndex(barPositionIndex);
            var count = NumberOfBarPositions;
            return LayoutRule == RebarLayoutRule.NumberWithSpacing ? barPositionIndex * MaxSpacing
                : count > 1 ? barPositionIndex * ArrayLength / (count - 1) : 0.0;
        }

        public bool DoesBarExistAtPosition(int barPositionIndex) => !Indices("ExcludedBars").Contains(barPositionIndex);

        public void SetBarIncluded(bool include, int barPositionIndex)
        {
            CheckIndex(barPositionIndex);
            var excluded = Indices("ExcludedBars");
            if (include)
            {
                excluded.Remove(barPositionIndex);
            }
            else
            {
                excluded.Add(barPositionIndex);
            }
            Store("ExcludedBars", string.Join(",", excluded.OrderBy(i => i)));
        }

        /// <summary>A bar moved in the set moves by a translation; the stand-in keeps the translation.</summary>
        public void MoveBarInSet(int barPositionIndex, Transform barTransform)
        {
            CheckIndex(barPositionIndex);
            var moved = MovedBars();
            moved[barPositionIndex] = barTransform.Origin;
            Store("MovedBars", string.Join(";", moved.Where(pair => !pair.Value.IsZeroLength()).OrderBy(pair => pair.Key).Select(pair => $"{pair.Key}:{WriteXYZ(pair.Value)}")));
        }

        public Transform GetMovedBarTransform(int barPositionIndex)
        {
            CheckIndex(barPositionIndex);
            return MovedBars().TryGetValue(barPositionIndex, out var translation) ? Transform.CreateTranslation(translation) : Transform.Identity;
        }

        public void ResetMovedBarTransform(int barPositionIndex) => MoveBarInSet(barPositionIndex, Transform.Identity);

        /// <summary>The splice at the start (0) or end (1) of the set; null when that end has none.</summary>
        public RebarSplice GetRebarSplice(int end) =>
            ParameterValues.TryGetValue(SpliceKey(end), out var value) && value is string text && text.Length > 0 ? RebarSplice.Read(this, end, text) : null;

        public void RemoveSplice(int end) => ParameterValues.Remove(SpliceKey(end));

        public void SetSpliceInformation(RebarSplice spliceInfo, int end)
        {
            if (spliceInfo == null)
            {
                RemoveSplice(end);
                return;
            }
            ParameterValues[SpliceKey(end)] = spliceInfo.Write();
        }

        /// <summary>Stand-in plumbing: a handle moved by the user or an add-in changes the set as the host does.</summary>
        internal void MoveHandle(RebarHandleType handleType, XYZ vector)
        {
            var normal = DistributionDirection;
            var along = vector.DotProduct(normal);
            var curve = BarCurve;
            switch (handleType)
            {
                case RebarHandleType.RebarPlane when LayoutRule == RebarLayoutRule.Single || LayoutRule == RebarLayoutRule.NumberWithSpacing:
                    // The whole set moves: its length follows from its bars.
                    BarCurve = curve.CreateTransformed(Transform.CreateTranslation(normal * along));
                    break;
                case RebarHandleType.RebarPlane:
                    // The first bar moves, the last stays.
                    BarCurve = curve.CreateTransformed(Transform.CreateTranslation(normal * along));
                    ArrayLength -= along;
                    break;
                case RebarHandleType.OutOfPlaneExtent when LayoutRule == RebarLayoutRule.NumberWithSpacing:
                    NumberOfBarPositions = (int)Math.Floor((ArrayLength + along) / MaxSpacing + 1e-9) + 1;
                    break;
                case RebarHandleType.OutOfPlaneExtent:
                    ArrayLength += along;
                    break;
                case RebarHandleType.StartOfBar:
                    BarCurve = Line.CreateBound(curve.GetEndPoint(0) + vector, curve.GetEndPoint(1));
                    break;
                case RebarHandleType.EndOfBar:
                    BarCurve = Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1) + vector);
                    break;
            }
        }

        /// <summary>Stand-in plumbing: a set of one bar.</summary>
        internal void SetLayoutAsSingle()
        {
            LayoutRule = RebarLayoutRule.Single;
            ParameterValues[nameof(NumberOfBarPositions)] = 1;
            ArrayLength = 0.0;
        }

        private void CheckIndex(int barPositionIndex)
        {
            if (barPositionIndex < 0 || barPositionIndex >= NumberOfBarPositions)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The bar position index is outside the set.");
            }
        }

        /// <summary>A list parameter is kept only while it lists something.</summary>
        private void Store(string name, string list)
        {
            if (list.Length > 0)
            {
                ParameterValues[name] = list;
            }
            else
            {
                ParameterValues.Remove(name);
            }
        }

        private static string SpliceKey(int end) => end == 0 ? "SpliceAtStart" : "SpliceAtEnd";

        private double Number(string name) => ParameterValues.TryGetValue(name, out var value) && value != null ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0.0;

        private HashSet<int> Indices(string name) => new HashSet<int>((ParameterValues.TryGetValue(name, out var value) ? value?.ToString() ?? string.Empty : string.Empty)
            .Split(',').Where(part => part.Length > 0).Select(int.Parse));

        private Dictionary<int, XYZ> MovedBars() => (ParameterValues.TryGetValue("MovedBars", out var value) ? (string)value : string.Empty)
            .Split(';').Where(part => part.Length > 0).Select(part => part.Split(':')).ToDictionary(part => int.Parse(part[0]), part => ReadXYZ(part[1]));

        internal static XYZ ReadXYZ(string text)
        {
            var values = text.Split(',').Select(part => double.Parse(part, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(values[0], values[1], values[2]);
        }

        internal static string WriteXYZ(XYZ point) => FormattableString.Invariant($"{Math.Round(point.X, 9)},{Math.Round(point.Y, 9)},{Math.Round(point.Z, 9)}");
    }
}
