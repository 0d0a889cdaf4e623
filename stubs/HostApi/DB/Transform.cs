// Stand-in for the host's API: an affine transform (origin and three basis vectors), with its arithmetic.
using System;

namespace Autodesk.Revit.DB
{
    public class Transform : IDisposable
    {
        /// <summary>The identity transform.</summary>
        public Transform() : this(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) { }

        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            Origin = origin;
            BasisX = basisX;
            BasisY = basisY;
            BasisZ = basisZ;
        }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
        public bool HasReflection => Determinant < 0.0;
        /// <summary>True when the transform keeps angles: its basis vectors are orthogonal and of one length.</summary>
        public bool IsConformal => System.Math.Abs(BasisX.DotProduct(BasisY)) < 1e-9 && System.Math.Abs(BasisY.DotProduct(BasisZ)) < 1e-9
            && System.Math.Abs(BasisZ.DotProduct(BasisX)) < 1e-9 && System.Math.Abs(BasisX.GetLength() - BasisY.GetLength()) < 1e-9
            && System.Math.Abs(BasisY.GetLength() - BasisZ.GetLength()) < 1e-9;
        public bool IsIdentity => Origin.IsZeroLength() && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;
        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public Transform Multiply(Transform right) =>
            new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public Transform Inverse
        {
            get
            {
                var det = Determinant;
                if (Math.Abs(det) <= XYZ.Tolerance)
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transform is not invertible.");
                }
                // The rows of the inverse of the basis matrix are the cross products of its columns over the determinant.
                var row0 = BasisY.CrossProduct(BasisZ) / det;
                var row1 = BasisZ.CrossProduct(BasisX) / det;
                var row2 = BasisX.CrossProduct(BasisY) / det;
                var basisX = new XYZ(row0.X, row1.X, row2.X);
                var basisY = new XYZ(row0.Y, row1.Y, row2.Y);
                var basisZ = new XYZ(row0.Z, row1.Z, row2.Z);
                var inverse = new Transform(XYZ.Zero, basisX, basisY, basisZ);
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            var u = axis.Normalize();
            var cos = Math.Cos(angle);
            var sin = Math.Sin(angle);
            // Rodrigues' rotation of each basis vector about the unit axis.
            XYZ Rotate(XYZ v) => v * cos + u.CrossProduct(v) * sin + u * (u.DotProduct(v) * (1.0 - cos));
            var rotation = new Transform(XYZ.Zero, Rotate(XYZ.BasisX), Rotate(XYZ.BasisY), Rotate(XYZ.BasisZ));
            rotation.Origin = point - rotation.OfVector(point);
            return rotation;
        }

        public static Transform CreateReflection(Plane plane)
        {
            var n = plane.Normal.Normalize();
            XYZ Reflect(XYZ v) => v - n * (2.0 * v.DotProduct(n));
            var reflection = new Transform(XYZ.Zero, Reflect(XYZ.BasisX), Reflect(XYZ.BasisY), Reflect(XYZ.BasisZ));
            reflection.Origin = plane.Origin - reflection.OfVector(plane.Origin);
            return reflection;
        }

        public bool AlmostEqual(Transform other) =>
            Origin.IsAlmostEqualTo(other.Origin) && BasisX.IsAlmostEqualTo(other.BasisX) && BasisY.IsAlmostEqualTo(other.BasisY) && BasisZ.IsAlmostEqualTo(other.BasisZ);
        /// <summary>
        /// Does nothing in this stub, so the transform stays usable after disposal; in the host a
        /// disposed transform is no longer a valid object.
        /// </summary>
        public void Dispose() { }
    }
}
