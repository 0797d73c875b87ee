using System;
using devDept.Geometry.ConstraintSolver;

/// <summary>
/// Static angle, rotation and distance helpers for ExpVector (Scalar values) and Vector3D
/// (doubles). The two SignedAngle overloads share the same logic, and so do the two UnsignedAngle
/// overloads.
/// </summary>
internal static class VectorMath3
{
    /// <summary>
    /// Rotates about the z axis and keeps z: (1,0,z) rotated by π/2 becomes (0,1,z).
    /// </summary>
    public static devDept.Geometry.ConstraintSolver.ExpVector RotateVector(devDept.Geometry.ConstraintSolver.ExpVector vector, Scalar radians)
    {
        Scalar val = Scalar.Cos(radians);
        Scalar val2 = Scalar.Sin(radians);
        return new devDept.Geometry.ConstraintSolver.ExpVector(val * vector.x - val2 * vector.y, val2 * vector.x + val * vector.y, vector.z);
    }

    /// <summary>
    /// Same steps as the double overload below, carried out on Scalar values.
    /// </summary>
    public static Scalar SignedAngle(devDept.Geometry.ConstraintSolver.ExpVector v, devDept.Geometry.ConstraintSolver.ExpVector u, bool u205Clockwise)
    {
        Scalar val = u.x * v.x + u.y * v.y;
        Scalar val2 = v.x * u.y - v.y * u.x;
        if (u205Clockwise)
        {
            return Math.PI - Scalar.Atan2(val2, -val);
        }
        return Scalar.Atan2(val2, val);
    }

    public static Scalar UnsignedAngle(devDept.Geometry.ConstraintSolver.ExpVector v, devDept.Geometry.ConstraintSolver.ExpVector u)
    {
        return Scalar.Atan2(devDept.Geometry.ConstraintSolver.ExpVector.Cross(v, u).Magnitude(), devDept.Geometry.ConstraintSolver.ExpVector.Dot(v, u));
    }

    /// <summary>
    /// Only x and y are used. Unflagged, the result is the angle from v to u in (-π, π]: v=(1,0)
    /// and u=(0,-1) give -π/2. The flag keeps positive angles and adds 2π to negative ones, so the
    /// same pair gives 3π/2.
    /// </summary>
    public static double SignedAngle(devDept.Geometry.Vector3D v, devDept.Geometry.Vector3D u, bool u205Clockwise)
    {
        double dot = u.X * v.X + u.Y * v.Y;
        double cross = v.X * u.Y - v.Y * u.X;
        if (u205Clockwise)
        {
            return Math.PI - Math.Atan2(cross, -dot);
        }
        return Math.Atan2(cross, dot);
    }

    /// <summary>
    /// Uses all three components and lies in [0, π]. Lengths cancel inside Atan2, so neither vector
    /// needs normalizing.
    /// </summary>
    public static double UnsignedAngle(devDept.Geometry.Vector3D v, devDept.Geometry.Vector3D u)
    {
        return Math.Atan2(devDept.Geometry.Vector3D.Cross(v, u).Length, devDept.Geometry.Vector3D.Dot(v, u));
    }

    /// <summary>
    /// With vector set, the 3D distance is |(Q1-Q2)×(Q1-P)|/|Q1-Q2|. Otherwise only x and y are
    /// used: P=(0,1), Q1=(0,0) and Q2=(2,0) give |2|/2 = 1. Equal Q1 and Q2 divide by zero.
    /// </summary>
    public static Scalar PointLineDistance(devDept.Geometry.ConstraintSolver.ExpVector P, devDept.Geometry.ConstraintSolver.ExpVector Q1, devDept.Geometry.ConstraintSolver.ExpVector Q2, bool vector)
    {
        if (vector)
        {
            devDept.Geometry.ConstraintSolver.ExpVector exp = Q1 - Q2;
            return devDept.Geometry.ConstraintSolver.ExpVector.Cross(exp, Q1 - P).Magnitude() / exp.Magnitude();
        }
        return Scalar.Abs((Q1.y - Q2.y) * P.x + (Q2.x - Q1.x) * P.y + Q1.x * Q2.y - Q2.x * Q1.y) / Scalar.Sqrt(Scalar.Sqr(Q2.x - Q1.x) + Scalar.Sqr(Q2.y - Q1.y));
    }
    }
