/*
 * Implements a managed 3D point with public x, y and z fields and plain double arithmetic, used
 * alongside APIVector3d, APIUnitVector3d and APITransf3d. Operator-style methods that produce a
 * new value write it into a ref argument and leave this point unchanged. The Assignment methods,
 * set, zero and scale change this point in place. Only the transform methods call into
 * APITransf3d, reading matrix elements through op_FunctionCall.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    public class APIPoint3d
    {
        public double x;

        public double y;

        public double z;

        /// <summary>
        /// A single shared instance whose fields are public, so changing it through zero, set or an
        /// assignment method changes it for every reader.
        /// </summary>
        public static readonly APIPoint3d kNull = new APIPoint3d(0.0, 0.0, 0.0);

        /// <summary>
        /// Copies the three coordinates, so later changes to v do not affect this point.
        /// </summary>
        public APIPoint3d(APIPoint3d v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }

        public APIPoint3d(double xx, double yy, double zz)
        {
            x = xx;
            y = yy;
            z = zz;
        }

        public APIPoint3d()
        {
            x = 0.0;
            y = 0.0;
            z = 0.0;
        }

        [SpecialName]
        public APIPoint3d op_Assign(APIPoint3d v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
            return this;
        }

        [SpecialName]
        public void op_Addition(ref APIPoint3d a, APIVector3d v)
        {
            // Replaces whatever a referenced with a new point; neither this nor v is modified.
            a = new APIPoint3d(v.x + x, v.y + y, v.z + z);
        }

        [SpecialName]
        public void op_Addition(ref APIPoint3d a, APIPoint3d p)
        {
            a = new APIPoint3d(p.x + x, p.y + y, p.z + z);
        }

        [SpecialName]
        public void op_UnaryNegation(ref APIPoint3d a)
        {
            a = new APIPoint3d(-x, -y, -z);
        }

        [SpecialName]
        public void op_Subtraction(ref APIPoint3d a, APIVector3d v)
        {
            a = new APIPoint3d(x - v.x, y - v.y, z - v.z);
        }

        [SpecialName]
        public void op_Subtraction(ref APIVector3d a, APIPoint3d p)
        {
            // The difference of two points is a vector, this minus p; for example, (5,5,5) minus
            // (1,2,3) gives (4,3,2).
            a = new APIVector3d(x - p.x, y - p.y, z - p.z);
        }

        [SpecialName]
        public void op_Multiply(ref APIPoint3d a, double scalar)
        {
            a = new APIPoint3d(x * scalar, y * scalar, z * scalar);
        }

        [SpecialName]
        public void op_Division(ref APIPoint3d a, double scalar)
        {
            // Division by zero follows double rules and yields infinity or NaN rather than
            // throwing.
            a = new APIPoint3d(x / scalar, y / scalar, z / scalar);
        }

        [SpecialName]
        public double op_Modulus(APIUnitVector3d v)
        {
            // Dot product of this point's coordinates with v; for example, (1,2,3) with (4,5,6)
            // gives 32.
            return v.y * y + v.x * x + v.z * z;
        }

        [SpecialName]
        public double op_Modulus(APIVector3d v)
        {
            return v.y * y + v.x * x + v.z * z;
        }

        public double length()
        {
            double k = x;
            double k2 = y;
            double k3 = z;
            return Math.Sqrt(k * k + k2 * k2 + k3 * k3);
        }

        public double lengthSqrd()
        {
            double k = x;
            double k2 = y;
            double k3 = z;
            return k * k + k2 * k2 + k3 * k3;
        }

        public double lengthRect()
        {
            // Sum of the absolute coordinates; for example, (1,-2,3) gives 6.
            return Math.Abs(y) + Math.Abs(x) + Math.Abs(z);
        }

        public double dist(APIPoint3d p)
        {
            double k = x - p.x;
            double k2 = y - p.y;
            double k3 = z - p.z;
            return Math.Sqrt(k * k + k2 * k2 + k3 * k3);
        }

        public double distSqrd(APIPoint3d p)
        {
            double k = x - p.x;
            double k2 = y - p.y;
            double k3 = z - p.z;
            return k * k + k2 * k2 + k3 * k3;
        }

        public double distRect(APIPoint3d p)
        {
            return Math.Abs(y - p.y) + Math.Abs(x - p.x) + Math.Abs(z - p.z);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEqual(APIPoint3d p, double epsSqrd)
        {
            // Compares squared distance, so the tolerance must be squared: for a tolerance of
            // 0.01, pass 1E-4.
            return distSqrd(p) <= epsSqrd;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEqualRect(APIPoint3d p, double epsRect)
        {
            return distRect(p) <= epsRect;
        }

        public void set(double xx, double yy, double zz)
        {
            x = xx;
            y = yy;
            z = zz;
        }

        public void zero()
        {
            z = 0.0;
            y = 0.0;
            x = 0.0;
        }

        /// <summary>
        /// Multiplies component by component in place and returns this; getScaled computes the same
        /// product into a new point instead.
        /// </summary>
        public APIPoint3d scale(APIVector3d v)
        {
            x = v.x * x;
            y = v.y * y;
            z = v.z * z;
            return this;
        }

        public void getScaled(ref APIPoint3d a, APIVector3d v)
        {
            a = new APIPoint3d(v.x * x, v.y * y, v.z * z);
        }

        [SpecialName]
        public void op_AdditionAssignment(APIVector3d v)
        {
            x = v.x + x;
            y = v.y + y;
            z = v.z + z;
        }

        [SpecialName]
        public void op_AdditionAssignment(APIPoint3d p)
        {
            x = p.x + x;
            y = p.y + y;
            z = p.z + z;
        }

        [SpecialName]
        public void op_SubtractionAssignment(APIVector3d v)
        {
            x = x - v.x;
            y = y - v.y;
            z = z - v.z;
        }

        [SpecialName]
        public void op_SubtractionAssignment(APIPoint3d p)
        {
            x = x - p.x;
            y = y - p.y;
            z = z - p.z;
        }

        [SpecialName]
        public void op_MultiplicationAssignment(APITransf3d transform)
        {
            // The transform returns a new point, and its coordinates are copied back so this
            // object keeps its identity for anyone holding a reference to it.
            APIPoint3d transformed = transform.op_Multiply(this);
            double z = transformed.z;
            double y = transformed.y;
            x = transformed.x;
            this.y = y;
            this.z = z;
        }

        [SpecialName]
        public void op_MultiplicationAssignment(double scalar)
        {
            x = x * scalar;
            y = y * scalar;
            z = z * scalar;
        }

        [SpecialName]
        public void op_DivisionAssignment(double scalar)
        {
            x = x / scalar;
            y = y / scalar;
            z = z / scalar;
        }

        public APIPoint3d project(APITransf3d transform)
        {
            // The weight is row 3 of the matrix applied to (x, y, z, 1), and the transformed point
            // is divided by it. When row 3 is (0,0,0,1), the weight is 1 and the result equals the
            // plain transform.
            APIPoint3d transformed = transform.op_Multiply(this);
            double weightY = transform.op_FunctionCall(3uL, 1uL) * y;
            double weightXY = transform.op_FunctionCall(3uL, 0uL) * x + weightY;
            double weightXYZ = transform.op_FunctionCall(3uL, 2uL) * z + weightXY;
            double weight = transform.op_FunctionCall(3uL, 3uL) + weightXYZ;
            return new APIPoint3d(transformed.x / weight, transformed.y / weight, transformed.z / weight);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isBetween(APIPoint3d p1, APIPoint3d p2)
        {
            // A point within squared distance 1E-12 of either endpoint counts as between.
            // Otherwise the offsets p1 minus this and p2 minus this are formed, and the point
            // counts as between when op_Modulus of those two offsets is negative.
            if (distSqrd(p1) > 1E-12 && distSqrd(p2) > 1E-12)
            {
                // B starts as the default value and is replaced through the ref assignment in
                // op_Subtraction.
                APIVector3d B = default(APIVector3d);
                p1.op_Subtraction(ref B, this);
                APIVector3d v = default(APIVector3d);
                p2.op_Subtraction(ref v, this);
                bool result = B.op_Modulus(v) < 0.0;
                GC.KeepAlive(this);
                return result;
            }

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isValid()
        {
            // Each magnitude must be below 1E+30; a NaN coordinate also fails, because comparisons
            // with NaN are false.
            return Math.Abs(x) < 1E+30 && Math.Abs(y) < 1E+30 && Math.Abs(z) < 1E+30;
        }

        public void toVector3d(ref APIVector3d a)
        {
            a = new APIVector3d(x, y, z);
        }
    }
}
