/*
 * A mutable 2D vector whose operator-style methods come in two kinds. Those taking a ref argument
 * bind it to a new instance and leave this one alone, while the Assignment forms, normalize, set,
 * zero and scale overwrite x and y. Distance and equality tests all subtract through
 * op_Subtraction and then measure the difference with one of three lengths: Euclidean, squared, or
 * the sum of absolute components. The direction tests isParallel, isPerpend and angle first
 * normalize both vectors with a fixed squared threshold of 1E-24, and they treat a vector that
 * comes back exactly zero as failing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WSMDotNetWrapper
{
    /// <summary>
    /// Plain 2D vector. The op_ methods write their result into a ref argument or mutate this
    /// instance.
    /// </summary>
    public class APIVector2d
    {
        /// <summary>
        /// Shared mutable instances. Changing their fields affects every user, so copy them before
        /// modifying.
        /// </summary>
        public static readonly APIVector2d kNull = new APIVector2d(0.0, 0.0);

        public static readonly APIVector2d kXDir = new APIVector2d(1.0, 0.0);

        public static readonly APIVector2d kYDir = new APIVector2d(0.0, 1.0);

        /// <summary>
        /// Public and unchecked, so a NaN or infinity stored here flows through every method.
        /// </summary>
        public double x;

        public double y;

        /// <summary>
        /// Copies the two fields; a null v throws NullReferenceException.
        /// </summary>
        public APIVector2d(APIVector2d v)
        {
            x = v.x;
            y = v.y;
        }

        public APIVector2d(double xx, double yy)
        {
            x = xx;
            y = yy;
        }

        public APIVector2d()
        {
            x = 0.0;
            y = 0.0;
        }

        [SpecialName]
        public void op_Addition(ref APIVector2d a, APIVector2d v)
        {
            // Rebinds a rather than writing into it, so passing a variable that holds a shared
            // instance such as kNull leaves kNull intact; (1,2)+(3,4) gives (4,6).
            a = new APIVector2d(v.x + x, v.y + y);
        }

        [SpecialName]
        public void op_UnaryNegation(ref APIVector2d a)
        {
            a = new APIVector2d(-x, -y);
        }

        [SpecialName]
        public void op_Subtraction(ref APIVector2d a, APIVector2d v)
        {
            // Computes this minus v, the order that dist, isEqual and isParallel rely on:
            // (5,3)-(1,1) gives (4,2).
            a = new APIVector2d(x - v.x, y - v.y);
        }

        /// <summary>
        /// The dot product. For example, (1,2)·(3,4) gives 11.
        /// </summary>
        [SpecialName]
        public double op_Modulus(APIVector2d v)
        {
            return v.y * y + v.x * x;
        }

        [SpecialName]
        public void op_Multiply(ref APIVector2d a, double scalar)
        {
            a = new APIVector2d(x * scalar, y * scalar);
        }

        [SpecialName]
        public void op_Division(ref APIVector2d a, double scalar)
        {
            // The scalar is not checked: dividing by zero gives infinities, or NaN for a zero
            // component.
            a = new APIVector2d(x / scalar, y / scalar);
        }

        public double length()
        {
            double k = x;
            double k2 = y;
            return Math.Sqrt(k * k + k2 * k2);
        }

        public double lengthSqrd()
        {
            double k = x;
            double k2 = y;
            // Skips the square root. Tolerances named Sqrd are compared against this value, so a
            // distance tolerance of 0.001 is passed as 1E-6.
            return k * k + k2 * k2;
        }

        public double lengthRect()
        {
            // The sum of absolute components: (3,-4) gives 7 where length gives 5.
            return Math.Abs(y) + Math.Abs(x);
        }

        /// <summary>
        /// Works in place. A squared length at or below epsSqrd sets the vector to zero instead of
        /// dividing by a near-zero length. For example, (3,4) becomes (0.6,0.8).
        /// </summary>
        public APIVector2d normalize(double epsSqrd)
        {
            double squaredLength = lengthSqrd();
            double len;
            if (squaredLength > epsSqrd)
            {
                len = Math.Sqrt(squaredLength);
                x = x / len;
                y = y / len;
            }
            else
            {
                y = 0.0;
                x = 0.0;
            }

            // Returns the same instance for chaining; no copy is made.
            return this;
        }

        /// <summary>
        /// Uses the same test as normalize but writes the result into a and leaves this unchanged.
        /// The small case yields an exact (0,0), which the direction tests detect with isExactNull.
        /// </summary>
        public void getNormalized(ref APIVector2d a, double epsSqrd)
        {
            double squaredLength = lengthSqrd();
            double len;
            if (squaredLength > epsSqrd)
            {
                len = Math.Sqrt(squaredLength);
                a = new APIVector2d(x / len, y / len);
            }
            else
            {
                a = new APIVector2d(0.0, 0.0);
            }
        }

        public double dist(APIVector2d v)
        {
            // The default of a class type is null; op_Subtraction replaces it with a new instance
            // before length is read.
            APIVector2d A = default(APIVector2d);
            op_Subtraction(ref A, v);
            // From (4,6) to (1,2) the difference is (3,4), so dist gives 5, distSqrd gives 25 and
            // distRect gives 7.
            double result = A.length();
            GC.KeepAlive(this);
            return result;
        }

        public double distSqrd(APIVector2d v)
        {
            APIVector2d A = default(APIVector2d);
            op_Subtraction(ref A, v);
            double result = A.lengthSqrd();
            GC.KeepAlive(this);
            return result;
        }

        public double distRect(APIVector2d v)
        {
            APIVector2d A = default(APIVector2d);
            op_Subtraction(ref A, v);
            double result = A.lengthRect();
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEqual(APIVector2d v, double epsSqrd)
        {
            APIVector2d A = default(APIVector2d);
            op_Subtraction(ref A, v);
            double squaredDistance = A.lengthSqrd();
            GC.KeepAlive(this);
            // The comparison is inclusive: a squared distance exactly equal to epsSqrd counts as
            // equal.
            return squaredDistance <= epsSqrd;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isEqualRect(APIVector2d v, double epsRect)
        {
            APIVector2d A = default(APIVector2d);
            op_Subtraction(ref A, v);
            double rectDistance = A.lengthRect();
            GC.KeepAlive(this);
            // (0,0) against (0.3,0.4) has a rectangular distance of 0.7, which is equal under
            // epsRect 0.7 but not under 0.5.
            return rectDistance <= epsRect;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isExactNull()
        {
            // Exact comparison with no tolerance; -0.0 also counts as zero.
            return x == 0.0 && y == 0.0;
        }

        /// <summary>
        /// Zero-length inputs return false. Otherwise the unit vectors are compared both as
        /// same-direction and as opposite-direction, so (1,0) and (-2,0) count as parallel.
        /// epsNorSqrd is a squared tolerance.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isParallel(APIVector2d other, double epsNorSqrd)
        {
            APIVector2d normalizedThis = null;
            APIVector2d normalizedOther = null;
            // The threshold is fixed and independent of epsNorSqrd: a vector of length 1E-12 or
            // less normalizes to (0,0) and makes the result false.
            getNormalized(ref normalizedThis, 1E-24);
            other.getNormalized(ref normalizedOther, 1E-24);
            if (!normalizedThis.isExactNull() && !normalizedOther.isExactNull())
            {
                APIVector2d difference = default(APIVector2d);
                normalizedThis.op_Subtraction(ref difference, normalizedOther);
                // Unit vectors in the same direction have a near-zero difference, and opposite
                // ones a near-zero sum. For (1,0) and (0,1) both squared lengths are 2, so they
                // fail for any epsNorSqrd below 2.
                if (!(difference.lengthSqrd() <= epsNorSqrd))
                {
                    APIVector2d sum = default(APIVector2d);
                    normalizedThis.op_Addition(ref sum, normalizedOther);
                    return sum.lengthSqrd() <= epsNorSqrd;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Zero-length inputs return false. Otherwise the absolute cosine of the angle is compared
        /// with epsNor, which is not squared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool isPerpend(APIVector2d other, double epsNor)
        {
            APIVector2d normalizedThis = null;
            APIVector2d normalizedOther = null;
            getNormalized(ref normalizedThis, 1E-24);
            other.getNormalized(ref normalizedOther, 1E-24);
            if (!normalizedThis.isExactNull() && !normalizedOther.isExactNull())
            {
                // The dot product of unit vectors is the cosine. The test is strict, so for (1,0)
                // and (1,1), with a cosine of about 0.707, the result is true only when epsNor is
                // above 0.707.
                return Math.Abs(normalizedThis.op_Modulus(normalizedOther)) < epsNor;
            }

            return false;
        }

        [SpecialName]
        public void op_AdditionAssignment(APIVector2d v)
        {
            // Overwrites this instance, unlike op_Addition, which only binds its ref argument.
            x = v.x + x;
            y = v.y + y;
        }

        [SpecialName]
        public void op_SubtractionAssignment(APIVector2d v)
        {
            x = x - v.x;
            y = y - v.y;
        }

        [SpecialName]
        public void op_MultiplicationAssignment(double scalar)
        {
            x = x * scalar;
            y = y * scalar;
        }

        [SpecialName]
        public void op_DivisionAssignment(double scalar)
        {
            // As with op_Division, a zero scalar gives infinities or NaN.
            x = x / scalar;
            y = y / scalar;
        }

        /// <summary>
        /// Rotates 90 degrees counterclockwise. For example, (1,0) becomes (0,1).
        /// </summary>
        public void perpend(ref APIVector2d a)
        {
            // The result has the same length and a zero dot product with this: (x,y)·(-y,x) =
            // -xy+yx = 0.
            a = new APIVector2d(-y, x);
        }

        /// <summary>
        /// Returns an unsigned angle in the range 0 to π. A cosine within epsNor of -1 or 1 snaps
        /// to π or 0, which also keeps Acos inside its domain. Zero-length inputs return 0.
        /// </summary>
        public double angle(APIVector2d other, double epsNor)
        {
            APIVector2d normalizedThis = null;
            APIVector2d normalizedOther = null;
            getNormalized(ref normalizedThis, 1E-24);
            other.getNormalized(ref normalizedOther, 1E-24);
            // After getNormalized each vector is either unit length or exactly zero, so this 1E-12
            // test only catches the zero case.
            if (!(normalizedThis.lengthSqrd() <= 1E-12) && !(normalizedOther.lengthSqrd() <= 1E-12))
            {
                double cosine = normalizedThis.op_Modulus(normalizedOther);
                // With epsNor 1E-9, a cosine of 0.9999999995 returns 0 without calling Acos.
                if (cosine <= epsNor - 1.0)
                {
                    return Math.PI;
                }

                if (cosine >= 1.0 - epsNor)
                {
                    return 0.0;
                }

                // (1,0) and (0,1) give a cosine of 0 and an angle of π/2.
                return Math.Acos(cosine);
            }

            return 0.0;
        }

        /// <summary>
        /// Both vectors must already be unit length, because no normalisation is done here. A
        /// cosine outside -1 to 1 is still clamped by the snapping tests.
        /// </summary>
        public double angleBetweenNormalized(APIVector2d aV, double epsNor)
        {
            double k = aV.y;
            double k2 = aV.x;
            double cosine = k * y + k2 * x;
            if (cosine <= epsNor - 1.0)
            {
                return Math.PI;
            }

            // The test is inclusive, so with epsNor 0 a cosine of exactly 1 still returns 0.
            if (cosine >= 1.0 - epsNor)
            {
                return 0.0;
            }

            return Math.Acos(cosine);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool isNull(double epsSqrd)
        {
            // With epsSqrd 0 only vectors whose squared length is 0 pass, and that includes
            // (1E-200,0), since its square underflows to 0.
            return lengthSqrd() <= epsSqrd;
        }

        public APIVector2d set(double xx, double yy)
        {
            x = xx;
            y = yy;
            // Returns this, like zero and scale, so calls can be chained.
            return this;
        }

        public APIVector2d zero()
        {
            y = 0.0;
            x = 0.0;
            return this;
        }

        public APIVector2d scale(APIVector2d v)
        {
            // Multiplies component by component rather than taking a dot product: (2,3) scaled by
            // (4,5) becomes (8,15).
            x = v.x * x;
            y = v.y * y;
            return this;
        }

        public void getScaled(ref APIVector2d a, APIVector2d v)
        {
            // Computes the same products as scale, but writes them into a new instance and leaves
            // this unchanged.
            a = new APIVector2d(v.x * x, v.y * y);
        }
    }
}
