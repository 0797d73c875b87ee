using System;
using System.Collections.Generic;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A 3D vector whose components are solver expressions (Scalar), so geometric relations between
    /// sketch items can be written as residual equations.
    /// </summary>
    [Serializable]
    internal sealed class ExpVector
    {
        public Scalar x;
        public Scalar y;
        public Scalar z;

        public ExpVector(Scalar x, Scalar y, Scalar z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator ExpVector(Vector3D v) { return new ExpVector(v.X, v.Y, v.Z); }

        public static ExpVector operator +(ExpVector a, ExpVector b) { return new ExpVector(a.x + b.x, a.y + b.y, a.z + b.z); }

        public static ExpVector operator -(ExpVector a, ExpVector b) { return new ExpVector(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static ExpVector operator -(ExpVector a) { return new ExpVector(-a.x, -a.y, -a.z); }

        public static ExpVector operator *(Scalar s, ExpVector a) { return new ExpVector(s * a.x, s * a.y, s * a.z); }

        public static ExpVector operator *(ExpVector a, Scalar s) { return new ExpVector(a.x * s, a.y * s, a.z * s); }

        public static ExpVector operator /(ExpVector a, Scalar s) { return new ExpVector(a.x / s, a.y / s, a.z / s); }

        public static Scalar Dot(ExpVector a, ExpVector b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static ExpVector Cross(ExpVector a, ExpVector b)
        {
            return new ExpVector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public Scalar Magnitude() { return Scalar.Sqrt(x * x + y * y + z * z); }

        public ExpVector Normalize() { return this / Magnitude(); }

        public IEnumerable<Scalar> EnumerateValues()
        {
            yield return x;
            yield return y;
            yield return z;
        }

        /// <summary>The current value of the vector.</summary>
        public Vector3D ToVector3D() { return new Vector3D(x.Evaluate(), y.Evaluate(), z.Evaluate()); }
    }
}
