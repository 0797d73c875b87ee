using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A frame in the sketch plane for the solver: an origin and two axes whose components are
    /// unknowns, held orthonormal by its equations (Values).
    /// </summary>
    [Serializable]
    internal sealed class ExpBasis2d : ICloneable
    {
        /// <summary>A plane vector whose two components are solver unknowns.</summary>
        [Serializable]
        internal sealed class ParamVector
        {
            internal Param x, y;

            internal ParamVector(Param x, Param y)
            {
                this.x = x;
                this.y = y;
            }

            internal ParamVector(double x, double y) : this(new Param("x", x), new Param("y", y))
            {
            }

            /// <summary>The current value.</summary>
            public Vector3D AsVector => new Vector3D(x.GetValue(), y.GetValue(), 0);

            internal ExpVector ToExpVector() => new ExpVector(x, y, 0.0);

            public static ParamVector operator *(ParamVector v, double factor) => new ParamVector(v.x.GetValue() * factor, v.y.GetValue() * factor);
        }

        public ParamVector Origin = new ParamVector(0, 0);

        public ParamVector Ex = new ParamVector(1, 0);

        public ParamVector Ey = new ParamVector(0, 1);

        /// <summary>Binds the origin to the given unknowns (the centre point's coordinates).</summary>
        public void SetOrigin(Param x, Param y)
        {
            Origin = new ParamVector(x, y);
        }

        /// <summary>The axes' unknowns (the origin's belong to the point it is bound to).</summary>
        public IEnumerable<Param> Params
        {
            get
            {
                yield return Ex.x;
                yield return Ex.y;
                yield return Ey.x;
                yield return Ey.y;
            }
        }

        /// <summary>Zero when both axes have unit length and are perpendicular.</summary>
        public IEnumerable<Scalar> Values
        {
            get
            {
                ExpVector ex = Ex.ToExpVector(), ey = Ey.ToExpVector();
                yield return ExpVector.Dot(ex, ex) - 1.0;
                yield return ExpVector.Dot(ey, ey) - 1.0;
                yield return ExpVector.Dot(ex, ey);
            }
        }

        /// <summary>The point given in this frame, in sketch coordinates.</summary>
        public ExpVector Value(ExpVector local)
        {
            return Origin.ToExpVector() + Ex.ToExpVector() * local.x + Ey.ToExpVector() * local.y;
        }

        /// <summary>The direction v (sketch coordinates) along this frame's axes.</summary>
        public ExpVector ToLocal(ExpVector v)
        {
            return new ExpVector(ExpVector.Dot(v, Ex.ToExpVector()), ExpVector.Dot(v, Ey.ToExpVector()), 0.0);
        }

        /// <summary>The copy has its own axis unknowns and keeps the origin binding.</summary>
        public object Clone()
        {
            ExpBasis2d copy = new ExpBasis2d();
            copy.Origin = Origin;
            copy.Ex = Ex * 1;
            copy.Ey = Ey * 1;
            return copy;
        }

        /// <summary>The axes as "exX exY eyX eyY", as Parse reads them.</summary>
        public override string ToString()
        {
            return string.Join(" ", new[] { Ex.x, Ex.y, Ey.x, Ey.y }.Select(p => p.GetValue().ToString("R", CultureInfo.InvariantCulture)));
        }

        public void Parse(string text)
        {
            string[] parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Ex = new ParamVector(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            Ey = new ParamVector(double.Parse(parts[2], CultureInfo.InvariantCulture), double.Parse(parts[3], CultureInfo.InvariantCulture));
        }
    }
}
