using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace SiteLinker
{
    /// <summary>
    /// A site file read into surfaces, units and coordinate system; subclasses parse their format in Load.
    /// </summary>
    public abstract class SiteFile
    {
        /// <summary>Largest extent of a linked site: 20 miles, in feet.</summary>
        private const double MaxExtent = 20 * 5280.0;

        protected SiteFile(string fullPath)
        {
            FullPath = fullPath;
            Units = new SiteUnits();
            Surfaces = new List<SiteSurface>();
        }

        public string FullPath { get; }
        public SiteUnits Units { get; }
        public List<SiteSurface> Surfaces { get; }
        public bool HasValidUnits { get; protected set; }
        public bool HasPointsOnlySurfaces { get; protected set; }
        public bool HasValidCS { get; protected set; }
        public string CoordinateSysName { get; protected set; } = string.Empty;
        public string CoordinateSystem { get; protected set; } = string.Empty;
        public bool HasRefPoint { get; protected set; }
        public bool HasValidRefPoint { get; protected set; }
        public XYZ LocalPoint { get; protected set; } = XYZ.Zero;
        public XYZ GridPoint { get; protected set; } = XYZ.Zero;
        public double RotationAngle { get; protected set; }
        public double Scale { get; protected set; } = 1.0;
        public double Size { get; protected set; }

        public abstract void Load();

        protected virtual void GetSize()
        {
            Size = new FileInfo(FullPath).Length;
        }

        /// <summary>
        /// Reads the reference point: "local x y z, grid x y z, rotation, scale" (numbers split by spaces or commas).
        /// Anything else leaves the reference point invalid.
        /// </summary>
        protected void GetTransformation(string transformation)
        {
            var values = transformation.Split(new[] { ' ', ',', ';', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var numbers = new List<double>();
            foreach (var value in values)
            {
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                    return;
                numbers.Add(number);
            }
            if (numbers.Count != 8)
                return;
            LocalPoint = new XYZ(numbers[0], numbers[1], numbers[2]);
            GridPoint = new XYZ(numbers[3], numbers[4], numbers[5]);
            RotationAngle = numbers[6];
            Scale = numbers[7];
            HasValidRefPoint = Scale > 0;
        }

        /// <summary>
        /// False when the surfaces spread over more than 20 miles in plan.
        /// </summary>
        public bool CheckBoundingBox()
        {
            var points = Surfaces.SelectMany(s => Units.ConvertToRevitInternalUnits(s.Points)).ToList();
            if (points.Count == 0)
                return true;
            return points.Max(p => p.X) - points.Min(p => p.X) <= MaxExtent && points.Max(p => p.Y) - points.Min(p => p.Y) <= MaxExtent;
        }
    }
}
