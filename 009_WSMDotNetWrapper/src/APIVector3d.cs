/*
 * Holds a general 3D vector as three public doubles and supplies the same arithmetic, distances
 * and tests as APIUnitVector3d, plus normalization, scaling and compound assignment. The op_
 * methods return a new APIVector3d through a ref parameter, except the Assignment forms, which
 * change this instance. The angle, parallel and perpendicular tests normalize copies through
 * getNormalized first, except angleBetweenNormalized and isParallelNorm, which use the components
 * as given.
 */
using System;

namespace WSMDotNetWrapper;

public class APIVector3d
{
    /// <summary>
    /// Shared instances; in-place methods such as normalize or negate called on one of them change
    /// it for every holder.
    /// </summary>
    public static readonly APIVector3d kNull = new APIVector3d(0, 0, 0);
    public static readonly APIVector3d kXDir = new APIVector3d(1, 0, 0);
    public static readonly APIVector3d kYDir = new APIVector3d(0, 1, 0);
    public static readonly APIVector3d kZDir = new APIVector3d(0, 0, 1);

    public double x;
    public double y;
    public double z;

    public APIVector3d(APIUnitVector3d v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }
    public APIVector3d(APIVector3d v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }
    public APIVector3d(double xx, double yy, double zz)
    {
        x = xx;
        y = yy;
        z = zz;
    }
    public APIVector3d()
    {
        x = 0;
        y = 0;
        z = 0;
    }

    /// <summary>
    /// Returns early when v is this same object; otherwise copies the components and returns this
    /// for chaining.
    /// </summary>
    public APIVector3d op_Assign(APIVector3d v)
    {
        if (this == v)
        {
            return this;
        }
        x = v.x;
        y = v.y;
        z = v.z;
        return this;
    }

    public void op_Addition(ref APIVector3d a, APIVector3d v)
    {
        a = new APIVector3d(v.x + x, v.y + y, v.z + z);
    }

    public void op_UnaryNegation(ref APIVector3d a)
    {
        a = new APIVector3d(-x, -y, -z);
    }

    public void op_Subtraction(ref APIVector3d a, APIVector3d v)
    {
        a = new APIVector3d(x - v.x, y - v.y, z - v.z);
    }

    public double op_Modulus(APIUnitVector3d v)
    {
        return v.y * y + v.x * x + v.z * z;
    }

    public double op_Modulus(APIVector3d v)
    {
        return v.y * y + v.x * x + v.z * z;
    }

    public void op_Multiply(ref APIVector3d a, double scalar)
    {
        a = new APIVector3d(x * scalar, y * scalar, z * scalar);
    }

    public void op_Multiply(ref APIVector3d a, APIUnitVector3d v)
    {
        var vy = v.y;
        var tx = x;
        var vx = v.x;
        var ty = y;
        var tz = z;
        var vz = v.z;
        var vec = new APIVector3d(vz * ty - tz * vy, tz * vx - vz * tx, tx * vy - ty * vx);

        a = new APIVector3d(vec);
    }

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

    public void op_Division(ref APIVector3d a, double scalar)
    {
        a = new APIVector3d(x / scalar, y / scalar, z / scalar);
    }

    public double length()
    {
        var y2 = y;
        var x2 = x;
        var z2 = z;
        return Math.Sqrt(x2 * x2 + y2 * y2 + z2 * z2);
    }
    public double lengthSqrd()
    {
        var y2 = y;
        var x2 = x;
        var z2 = z;
        return x2 * x2 + y2 * y2 + z2 * z2;
    }
    /// <summary>
    /// Sum of absolute components, e.g. (1,−2,3) gives 6.
    /// </summary>
    public double lengthRect()
    {
        return Math.Abs(y) + Math.Abs(x) + Math.Abs(z);
    }
    /// <summary>
    /// Divides in place, or zeroes the vector when its length is not above APIWSM_MACHINE_TOL, so a
    /// near-zero input yields (0,0,0) rather than huge or NaN components.
    /// </summary>
    public APIVector3d normalize()
    {
        var len = length();
        if (len > APIWSMConstants.APIWSM_MACHINE_TOL)
        {
            x /= len;
            y /= len;
            z /= len;
        }
        else
        {
            zero();
        }
        return this;
    }
    /// <summary>
    /// Same rule as normalize, but writes a new vector to a and leaves this unchanged.
    /// </summary>
    public void getNormalized(ref APIVector3d a)
    {
        var len = length();
        a = len > APIWSMConstants.APIWSM_MACHINE_TOL
            ? new APIVector3d(x / len, y / len, z / len)
            : new APIVector3d(0d, 0d, 0d);
    }
    public double dist(APIVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var len = vec.length();
        GC.KeepAlive(this);
        return len;
    }
    public double distSqrd(APIVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenSqrd = vec.lengthSqrd();
        GC.KeepAlive(this);
        return lenSqrd;
    }
    public double distRect(APIVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenRect = vec.lengthRect();
        GC.KeepAlive(this);
        return lenRect;
    }
    /// <summary>
    /// epsSqrd is compared with the squared distance, so the tolerance is passed already squared.
    /// </summary>
    public bool isEqual(APIVector3d v, double epsSqrd)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenSqrd = vec.lengthSqrd();
        GC.KeepAlive(this);
        return lenSqrd <= epsSqrd;
    }
    /// <summary>
    /// Fixed squared tolerance 1e-5, so points up to about 0.00316 apart count as equal.
    /// </summary>
    public bool isAlmostEqual(APIVector3d v)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenSqrd = vec.lengthSqrd();
        GC.KeepAlive(this);
        return lenSqrd <= 1.0E-05;
    }
    public bool isEqualRect(APIVector3d v, double epsRect)
    {
        var vec = default(APIVector3d);
        op_Subtraction(ref vec, v);
        var lenRect = vec.lengthRect();
        GC.KeepAlive(this);
        return lenRect <= epsRect;
    }
    /// <summary>
    /// Normalizes copies of both; if either came out zero the angle is 0. Dots within 1e-10 of ±1
    /// return π or 0 exactly, keeping Math.Acos inside [-1,1]. E.g. (1,0,0) and (0,2,0) give π/2.
    /// </summary>
    public double angle(APIVector3d v)
    {
        APIVector3d vec = null;
        APIVector3d vec2 = null;
        getNormalized(ref vec);
        v.getNormalized(ref vec2);
        if (vec.lengthSqrd() <= 1E-24 || vec2.lengthSqrd() <= 1E-24)
        {
            return 0d;
        }
        var dot = vec.op_Modulus(vec2);
        if (dot <= -0.9999999999)
        {
            return Math.PI;
        }
        return dot >= 0.9999999999 ? 0d : Math.Acos(dot);
    }
    /// <summary>
    /// No normalization: the dot is a cosine only when both vectors are unit length.
    /// </summary>
    public double angleBetweenNormalized(APIVector3d v)
    {
        var dot = v.y * y + v.x * x + v.z * z;
        if (dot <= -0.9999999999)
        {
            return Math.PI;
        }
        return dot >= 0.9999999999 ? 0d : Math.Acos(dot);
    }
    public void op_AdditionAssignment(APIVector3d v)
    {
        x = v.x + x;
        y = v.y + y;
        z = v.z + z;
    }
    public void op_SubtractionAssignment(APIVector3d v)
    {
        x -= v.x;
        y -= v.y;
        z -= v.z;
    }
    /// <summary>
    /// Applies the 3×3 block read via op_FunctionCall(row, col), indices 0 to 2, to (x,y,z) as a
    /// column vector; the result is built separately so every row uses the original components.
    /// </summary>
    public void op_MultiplicationAssignment(APITransf3d transform)
    {
        var vec = default(APIVector3d);
        var m20x = transform.op_FunctionCall(2UL, 0UL) * x;
        var m21y = transform.op_FunctionCall(2UL, 1UL) * y;
        var m10x = transform.op_FunctionCall(1UL, 0UL) * x;
        var m11y = transform.op_FunctionCall(1UL, 1UL) * y;
        var m00x = transform.op_FunctionCall(0UL, 0UL) * x;
        var m01y = transform.op_FunctionCall(0UL, 1UL) * y;
        vec = new APIVector3d(m00x + m01y + transform.op_FunctionCall(0UL, 2UL) * z, m10x + m11y +
                transform.op_FunctionCall(1UL, 2UL) * z, m20x + m21y +
                transform.op_FunctionCall(2UL, 2UL) * z);
        op_Assign(vec);
    }
    public void op_MultiplicationAssignment(double scalar)
    {
        x *= scalar;
        y *= scalar;
        z *= scalar;
    }
    /// <summary>
    /// A scalar of 0 yields infinite or NaN components under IEEE division.
    /// </summary>
    public void op_DivisionAssignment(double scalar)
    {
        x /= scalar;
        y /= scalar;
        z /= scalar;
    }
    /// <summary>
    /// Picks Y when normalized x and y are both below 1/64 and Z otherwise, then returns
    /// normalize(axis × normalized this). E.g. (0,0,5) picks Y and gives (1,0,0); a zero vector
    /// yields (0,0,0).
    /// </summary>
    public void perpend(ref APIVector3d a)
    {
        var vec = default(APIVector3d);
        var vec2 = default(APIVector3d);
        APIVector3d vec3 = null;
        getNormalized(ref vec);
        if (Math.Abs(vec.x) < 0.015625 && Math.Abs(vec.y) < 0.015625)
        {
            vec3 = new APIVector3d(0d, 1d, 0d);
        }
        else
        {
            vec3 = new APIVector3d(0d, 0d, 1d);
        }
        vec2 = new APIVector3d(vec3);
        // The result replaces vec while the right operand is still read from the old vec object.
        vec2.op_Multiply(ref vec, vec);
        vec2.op_Assign(vec);
        vec2.getNormalized(ref a);
        GC.KeepAlive(this);
    }
    public bool isNull(double epsSqrd)
    {
        return lengthSqrd() <= epsSqrd;
    }
    /// <summary>
    /// Normalizes copies, then counts them as parallel when their difference or sum has squared
    /// length within epsNorSqrd, so opposite directions pass; e.g. (2,0,0) and (−3,0,0) sum to
    /// zero. A zero vector returns false.
    /// </summary>
    public bool isParallel(APIVector3d v, double epsNorSqrd)
    {
        APIVector3d vec = null;
        APIVector3d vec2 = null;
        getNormalized(ref vec);
        v.getNormalized(ref vec2);
        if (!vec.isExactNull() && !vec2.isExactNull())
        {
            var vec3 = default(APIVector3d);
            vec.op_Subtraction(ref vec3, vec2);
            int parallel;
            if (vec3.lengthSqrd() <= epsNorSqrd)
            {
                parallel = 1;
            }
            else
            {
                var vec4 = default(APIVector3d);
                vec.op_Addition(ref vec4, vec2);
                parallel = vec4.lengthSqrd() <= epsNorSqrd ? 1 : 0;
            }
            GC.KeepAlive(this);
            return parallel != 0;
        }
        return false;
    }
    /// <summary>
    /// The same test without normalizing: (2,0,0) and (1,0,0) differ by squared length 1, so they
    /// are reported not parallel for small epsNorSqrd.
    /// </summary>
    public bool isParallelNorm(APIVector3d v, double epsNorSqrd)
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
    /// Normalizes this through the verifying APIUnitVector3d constructor but uses v as given;
    /// epsNor bounds the absolute dot product.
    /// </summary>
    public bool isPerpend(APIUnitVector3d v, double epsNor)
    {
        var vec = new APIUnitVector3d(this, true);
        if (!vec.isExactNull() && !v.isExactNull())
        {
            int perpendicular = Math.Abs(vec.op_Modulus(v)) < epsNor ? 1 : 0;
            GC.KeepAlive(this);
            return perpendicular != 0;
        }
        return false;
    }
    /// <summary>
    /// Both copies are normalized, so epsNor bounds the cosine; 1e-3 accepts angles within about
    /// 0.057° of 90°.
    /// </summary>
    public bool isPerpend(APIVector3d v, double epsNor)
    {
        APIVector3d vec = null;
        APIVector3d vec2 = null;
        getNormalized(ref vec);
        v.getNormalized(ref vec2);
        if (!vec.isExactNull() && !vec2.isExactNull())
        {
            int perpendicular = Math.Abs(vec.op_Modulus(vec2)) < epsNor ? 1 : 0;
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
    /// Ties go to the lower index, e.g. (2,2,1) gives 0.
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

    public APIVector3d set(double xx, double yy, double zz)
    {
        x = xx;
        y = yy;
        z = zz;
        return this;
    }
    public APIVector3d zero()
    {
        z = 0;
        y = 0;
        x = 0;
        return this;
    }
    public APIVector3d negate()
    {
        x *= -1;
        y *= -1;
        z *= -1;
        return this;
    }
    /// <summary>
    /// Component-wise product in place, e.g. (1,2,3) scaled by (2,0,−1) becomes (2,0,−3); getScaled
    /// writes the same product to a new vector.
    /// </summary>
    public APIVector3d scale(APIVector3d v)
    {
        x = v.x * x;
        y = v.y * y;
        z = v.z * z;
        return this;
    }
    public void getScaled(ref APIVector3d a, APIVector3d v)
    {
        a = new APIVector3d(v.x * x, v.y * y, v.z * z);
    }
}
