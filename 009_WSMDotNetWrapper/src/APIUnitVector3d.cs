/*
 * Holds a 3D direction as three public doubles and provides dot and cross products, sums,
 * differences, distances, tolerance tests, angles, perpendicular construction and transform by a
 * matrix. Components are scaled to unit length only inside set when bVerifyLength is true, which
 * the verifying constructors and the transform multiply reach. Binary operations write a new
 * vector to a ref parameter and leave both operands unchanged, while op_Assign,
 * op_MultiplicationAssignment, zero and negate change this instance. Distance and comparison
 * methods subtract through op_Subtraction and measure the difference with APIVector3d's length
 * helpers.
 */
using System;

namespace WSMDotNetWrapper;

public class APIUnitVector3d
{
    /// <summary>
    /// Built with bVerifyLength false, so components are stored exactly as written and kNull skips
    /// the zeroing path in set.
    /// </summary>
    public static readonly APIUnitVector3d kNull = new APIUnitVector3d(0, 0, 0, false);
    public static readonly APIUnitVector3d kXDir = new APIUnitVector3d(1, 0, 0, false);
    public static readonly APIUnitVector3d kYDir = new APIUnitVector3d(0, 1, 0, false);
    public static readonly APIUnitVector3d kZDir = new APIUnitVector3d(0, 0, 1, false);

    public double x;
    public double y;
    public double z;

    /// <summary>
    /// When bVerifyLength is true, set scales the components to unit length, e.g. (3,0,4) becomes
    /// (0.6,0,0.8); when false they are kept as given.
    /// </summary>
    public APIUnitVector3d(APIVector3d v, bool bVerifyLength)
    {
        set(v.x, v.y, v.z, bVerifyLength);
    }
    public APIUnitVector3d(APIUnitVector3d v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }
    public APIUnitVector3d(double xx, double yy, double zz, bool bVerifyLength)
    {
        set(xx, yy, zz, bVerifyLength);
    }
    public APIUnitVector3d()
    {
        x = 0;
        y = 0;
        z = 0;
    }

    public APIUnitVector3d op_Assign(APIUnitVector3d v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
        return this;
    }

    /// <summary>
    /// The sum is returned as a plain APIVector3d because it is not unit length, e.g.
    /// (1,0,0)+(0,1,0) gives (1,1,0) with length √2.
    /// </summary>
    public void op_Addition(ref APIVector3d a, APIUnitVector3d v)
    {
        a = new APIVector3d(v.x + x, v.y + y, v.z + z);
    }

    public void op_UnaryNegation(ref APIUnitVector3d a)
    {
        a = new APIUnitVector3d(-x, -y, -z, false);
    }

    public void op_Subtraction(ref APIVector3d a, APIUnitVector3d v)
    {
        a = new APIVector3d(x - v.x, y - v.y, z - v.z);
    }

    public double op_Modulus(APIVector3d v)
    {
        return v.y * y + v.x * x + v.z * z;
    }

    public double op_Modulus(APIUnitVector3d v)
    {
        return v.y * y + v.x * x + v.z * z;
    }

    public void op_Multiply(ref APIVector3d a, double scalar)
    {
        a = new APIVector3d(x * scalar, y * scalar, z * scalar);
    }

    /// <summary>
    /// Cross product this × v, e.g. X × Y = (0,0,1); the result has length |this||v|·sin(angle), so
    /// it comes back as an APIVector3d.
    /// </summary>
    public void op_Multiply(ref APIVector3d a, APIVector3d v)
    {
        var vy = v.y;
        var tx = x;
        var vx = v.x;
        var ty = y;
        var tz = z;
        var vz = v.z;
        a = new APIVector3d(vz * ty - tz * vy, tz * vx - vz * tx, tx * vy - ty * vx);
    }

    public void op_Multiply(ref APIVector3d a, APIUnitVector3d v)
    {
        var vy = v.y;
        var tx = x;
        var vx = v.x;
        var ty = y;
        var tz = z;
        var vz = v.z;
        a = new APIVector3d(vz * ty - tz * vy, tz * vx - vz * tx, tx * vy - ty * vx);
    }

    public void op_Division(ref APIVector3d a, double scalar)
    {
        a = new APIVector3d(x / scalar, y / scalar, z / scalar);
    }

    /// <summary>
    /// Euclidean distance between the tips; for (1,0,0) and (0,1,0) this gives √2, distSqrd gives 2
    /// and distRect, the sum of absolute differences, also gives 2.
    /// </summary>
    public double dist(APIUnitVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var len = vec.length();
        GC.KeepAlive(this);
        return len;
    }
    public double distSqrd(APIUnitVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenSqrd = vec.lengthSqrd();
        GC.KeepAlive(this);
        return lenSqrd;
    }
    public double distRect(APIUnitVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenRect = vec.lengthRect();
        GC.KeepAlive(this);
        return lenRect;
    }
    /// <summary>
    /// epsSqrd is compared with the squared distance, so a distance tolerance of 1e-6 is passed as
    /// 1e-12.
    /// </summary>
    public bool isEqual(APIUnitVector3d v, double epsSqrd)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenSqrd = vec.lengthSqrd();
        GC.KeepAlive(this);
        return lenSqrd <= epsSqrd;
    }
    public bool isEqualRect(APIUnitVector3d v, double epsRect)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenRect = vec.lengthRect();
        GC.KeepAlive(this);
        return lenRect <= epsRect;
    }
    /// <summary>
    /// Takes Acos of the dot product directly, so both vectors must already be unit length; X and Y
    /// give dot 0 and π/2.
    /// </summary>
    public double angle(APIUnitVector3d v)
    {
        var dot = v.y * y + v.x * x + v.z * z;
        // Dots within 1e-10 of ±1 return exactly π or 0, which also keeps rounded values just
        // outside [-1,1] away from Math.Acos, where it returns NaN.
        if (dot <= -0.9999999999)
        {
            return Math.PI;
        }
        return dot >= 0.9999999999 ? 0d : Math.Acos(dot);
    }
    public void perpend(ref APIUnitVector3d a)
    {
        var vec = default(APIVector3d);
        APIUnitVector3d vec2 = null;
        // When x and y are both below 1/64 the vector lies near the Z axis, where a cross product
        // with Z would be nearly zero, so the Y axis is used.
        if (Math.Abs(x) < 0.015625 && Math.Abs(y) < 0.015625)
        {
            vec2 = new APIUnitVector3d(0d, 1d, 0d, false);
        }
        else
        {
            vec2 = new APIUnitVector3d(0d, 0d, 1d, false);
        }
        // vec = axis × this, e.g. this = (1,0,0) picks Z and gives (0,1,0); the verifying
        // constructor normalizes it.
        vec2.op_Multiply(ref vec, this);
        a = new APIUnitVector3d(vec, true);
        GC.KeepAlive(this);
    }
    /// <summary>
    /// Multiplies (x,y,z) as a column vector by the 3×3 block read through op_FunctionCall(row,
    /// col) with indices 0 to 2, then renormalizes through set before copying in.
    /// </summary>
    public void op_MultiplicationAssignment(APITransf3d transform)
    {
        var vec = default(APIUnitVector3d);
        var m20x = transform.op_FunctionCall(2UL, 0UL) * x;
        var m21y = transform.op_FunctionCall(2UL, 1UL) * y;
        var m10x = transform.op_FunctionCall(1UL, 0UL) * x;
        var m11y = transform.op_FunctionCall(1UL, 1UL) * y;
        var m00x = transform.op_FunctionCall(0UL, 0UL) * x;
        var m01y = transform.op_FunctionCall(0UL, 1UL) * y;
        vec = new APIUnitVector3d(m00x + m01y + transform.op_FunctionCall(0UL, 2UL) * z, m10x + m11y +
                transform.op_FunctionCall(1UL, 2UL) * z, m20x + m21y +
                transform.op_FunctionCall(2UL, 2UL) * z, true);
        op_Assign(vec);
    }
    public bool isParallel(APIVector3d v, double epsNorSqrd)
    {
        if (this != null && !isExactNull())
        {
            return new APIVector3d(this).isParallel(v, epsNorSqrd);
        }
        return false;
    }
    /// <summary>
    /// Treats both as unit vectors: parallel when this−v or this+v has squared length within
    /// epsNorSqrd, so opposite directions also match, e.g. (1,0,0) and (−1,0,0) have sum length 0.
    /// </summary>
    public bool isParallel(APIUnitVector3d v, double epsNorSqrd)
    {
        if (!isExactNull() && !v.isExactNull())
        {
            var vec = default(APIVector3d);
            op_Subtraction(ref vec, v);
            int parallel;
            if (vec.lengthSqrd() <= epsNorSqrd)
            {
                parallel = 1;
            }
            else
            {
                var vec2 = default(APIVector3d);
                op_Addition(ref vec2, v);
                parallel = vec2.lengthSqrd() <= epsNorSqrd ? 1 : 0;
            }
            GC.KeepAlive(this);
            return parallel != 0;
        }
        return false;
    }
    /// <summary>
    /// epsNor bounds the absolute dot product itself, not its square.
    /// </summary>
    public bool isPerpend(APIUnitVector3d v, double epsNor)
    {
        if (!isExactNull() && !v.isExactNull())
        {
            int perpendicular = Math.Abs(op_Modulus(v)) < epsNor ? 1 : 0;
            GC.KeepAlive(this);
            return perpendicular != 0;
        }
        return false;
    }
    public bool isExactNull()
    {
        return x == 0 && y == 0 && z == 0;
    }
    /// <summary>
    /// Returns 0, 1 or 2 for the largest-magnitude component, ties going to the lower index, e.g.
    /// (1,−3,3) gives 1.
    /// </summary>
    public int dominantDirection()
    {
        var absX = Math.Abs(x);
        var absY = Math.Abs(y);
        if (absX < absY)
        {
            if (absY < Math.Abs(z))
            {
                return 2;
            }
            return 1;
        }
        if (absX < Math.Abs(z))
        {
            return 2;
        }
        return 0;
    }

    public APIUnitVector3d set(double xx, double yy, double zz, bool bVerifyLength)
    {
        x = xx;
        y = yy;
        z = zz;
        // Squared lengths up to 1e-24, i.e. lengths up to 1e-12, zero the vector rather than
        // dividing by a tiny length.
        if (bVerifyLength)
        {
            var len = xx * xx + yy * yy + zz * zz;
            if (len > 1E-24)
            {
                len = Math.Sqrt(len);
                // A component reaching the full length means the others vanish in floating point,
                // so the vector snaps to an exact axis: −1 when Module1._dsign returns nonzero, +1
                // otherwise.
                if (Math.Abs(xx) >= len)
                {
                    x = Module1._dsign(xx) != 0 ? -1d : 1d;
                    z = 0;
                    y = 0;
                }
                else if (Math.Abs(yy) >= len)
                {
                    y = Module1._dsign(yy) != 0 ? -1d : 1d;
                    z = 0;
                    x = 0;
                }
                else if (Math.Abs(zz) >= len)
                {
                    z = Module1._dsign(zz) != 0 ? -1d : 1d;
                    y = 0;
                    x = 0;
                }
                else
                {
                    // General case, e.g. (0,3,4) has length 5 and becomes (0,0.6,0.8).
                    x = xx / len;
                    y = yy / len;
                    z = zz / len;
                }
            }
            else
            {
                zero();
            }
        }
        return this;
    }

    /// <summary>
    /// Uses the X axis as reference, or Y when this is parallel to X within 1e-20, then forms (this
    /// × ref) × this, which is perpendicular to this. E.g. this = (0,0,1) gives (0,1,0) and then
    /// (1,0,0).
    /// </summary>
    public void CreateArbitraryPerpendicularVector3D(ref APIUnitVector3d a)
    {
        var vec = new APIVector3d(1, 0, 0);
        var vec2 = default(APIVector3d);
        var vec3 = default(APIVector3d);
        if (this != null && !isExactNull() && new APIVector3d(this).isParallel(vec, 1E-20))
        {
            vec = new APIVector3d(0, 1, 0);
        }
        op_Multiply(ref vec3, vec);
        vec3.op_Multiply(ref vec2, this);
        a = new APIUnitVector3d(vec2, true);
        GC.KeepAlive(this);
    }

    public APIUnitVector3d zero()
    {
        z = 0;
        y = 0;
        x = 0;
        return this;
    }

    public APIUnitVector3d negate()
    {
        x *= -1;
        y *= -1;
        z *= -1;
        return this;
    }
}
