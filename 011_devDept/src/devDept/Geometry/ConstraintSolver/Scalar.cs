using System;
using System.Collections.Generic;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// A node of an expression tree over solver parameters: a constant, a Param, or an operation on
    /// one or two sub-expressions. It evaluates to the current value and builds its own derivative,
    /// which is what the Newton solver needs for residuals and the Jacobian.
    /// </summary>
    [Serializable]
    internal sealed class Scalar : ICloneable
    {
        enum Op { Const, Param, Add, Sub, Mul, Div, Neg, Sin, Cos, Sqrt, Sqr, Abs, Atan2 }

        Op op;
        double value;
        Param param;
        Scalar a, b;

        Scalar(Op op, Scalar a, Scalar b = null)
        {
            this.op = op;
            this.a = a;
            this.b = b;
        }

        public Scalar(double value)
        {
            op = Op.Const;
            this.value = value;
        }

        public Scalar(Param param)
        {
            op = Op.Param;
            this.param = param;
        }

        public static implicit operator Scalar(double value) { return new Scalar(value); }

        public static implicit operator Scalar(Param param) { return param.GetOwner() ?? new Scalar(param); }

        bool IsConst(double v) { return op == Op.Const && value == v; }

        public static Scalar operator +(Scalar a, Scalar b)
        {
            if (a.IsConst(0)) return b;
            if (b.IsConst(0)) return a;
            return new Scalar(Op.Add, a, b);
        }

        public static Scalar operator -(Scalar a, Scalar b)
        {
            if (b.IsConst(0)) return a;
            if (a.IsConst(0)) return -b;
            return new Scalar(Op.Sub, a, b);
        }

        public static Scalar operator *(Scalar a, Scalar b)
        {
            if (a.IsConst(0) || b.IsConst(0)) return new Scalar(0.0);
            if (a.IsConst(1)) return b;
            if (b.IsConst(1)) return a;
            return new Scalar(Op.Mul, a, b);
        }

        public static Scalar operator /(Scalar a, Scalar b)
        {
            if (b.IsConst(1)) return a;
            return new Scalar(Op.Div, a, b);
        }

        public static Scalar operator -(Scalar a)
        {
            if (a.op == Op.Const) return new Scalar(-a.value);
            return new Scalar(Op.Neg, a);
        }

        public static Scalar Sin(Scalar a) { return new Scalar(Op.Sin, a); }

        public static Scalar Cos(Scalar a) { return new Scalar(Op.Cos, a); }

        public static Scalar Sqrt(Scalar a) { return new Scalar(Op.Sqrt, a); }

        public static Scalar Sqr(Scalar a) { return new Scalar(Op.Sqr, a); }

        public static Scalar Abs(Scalar a) { return new Scalar(Op.Abs, a); }

        public static Scalar Atan2(Scalar y, Scalar x) { return new Scalar(Op.Atan2, y, x); }

        public double Evaluate()
        {
            switch (op)
            {
                case Op.Const: return value;
                case Op.Param: return param.GetValue();
                case Op.Add: return a.Evaluate() + b.Evaluate();
                case Op.Sub: return a.Evaluate() - b.Evaluate();
                case Op.Mul: return a.Evaluate() * b.Evaluate();
                case Op.Div: return a.Evaluate() / b.Evaluate();
                case Op.Neg: return -a.Evaluate();
                case Op.Sin: return Math.Sin(a.Evaluate());
                case Op.Cos: return Math.Cos(a.Evaluate());
                case Op.Sqrt: return Math.Sqrt(a.Evaluate());
                case Op.Sqr: { double v = a.Evaluate(); return v * v; }
                case Op.Abs: return Math.Abs(a.Evaluate());
                default: return Math.Atan2(a.Evaluate(), b.Evaluate());
            }
        }

        /// <summary>The partial derivative of this expression with respect to p.</summary>
        public Scalar Derivative(Param p)
        {
            switch (op)
            {
                case Op.Const: return new Scalar(0.0);
                case Op.Param: return new Scalar(ReferenceEquals(param, p) ? 1.0 : 0.0);
                case Op.Add: return a.Derivative(p) + b.Derivative(p);
                case Op.Sub: return a.Derivative(p) - b.Derivative(p);
                case Op.Mul: return a.Derivative(p) * b + a * b.Derivative(p);
                case Op.Div: return (a.Derivative(p) * b - a * b.Derivative(p)) / Sqr(b);
                case Op.Neg: return -a.Derivative(p);
                case Op.Sin: return Cos(a) * a.Derivative(p);
                case Op.Cos: return -Sin(a) * a.Derivative(p);
                case Op.Sqrt: return a.Derivative(p) / (new Scalar(2.0) * this);
                case Op.Sqr: return new Scalar(2.0) * a * a.Derivative(p);
                case Op.Abs: return new Scalar(Math.Sign(a.Evaluate())) * a.Derivative(p);
                default: // atan2(y, x)' = (x y' - y x') / (x^2 + y^2)
                    return (b * a.Derivative(p) - a * b.Derivative(p)) / (Sqr(a) + Sqr(b));
            }
        }

        /// <summary>True when the expression holds a parameter being dragged: such equations only pull.</summary>
        public bool IsSoft()
        {
            if (op == Op.Param) return param.drag;
            return (a != null && a.IsSoft()) || (b != null && b.IsSoft());
        }

        /// <summary>True for an equation p1 - p2 between two parameters.</summary>
        public bool IsParamEquality()
        {
            return op == Op.Sub && a.op == Op.Param && b.op == Op.Param;
        }

        public Param GetFirstParam() { return a.param; }

        public Param GetSecondParam() { return b.param; }

        /// <summary>Makes every leaf of from refer to to (in place; used on cloned equations).</summary>
        public void ReplaceParam(Param from, Param to)
        {
            if (op == Op.Param && ReferenceEquals(param, from)) param = to;
            a?.ReplaceParam(from, to);
            b?.ReplaceParam(from, to);
        }

        /// <summary>A copy of this expression that later substitutions of p (ModifyValues) can change freely.</summary>
        public Scalar ReParam(Param p)
        {
            return (Scalar)Clone();
        }

        /// <summary>Puts the expression value in place of every leaf of p (in place).</summary>
        public void ModifyValues(Param p, Scalar value)
        {
            if (op == Op.Param && ReferenceEquals(param, p))
            {
                op = value.op;
                this.value = value.value;
                param = value.param;
                a = value.a;
                b = value.b;
                return;
            }
            a?.ModifyValues(p, value);
            b?.ModifyValues(p, value);
        }

        public double GetValue() { return Evaluate(); }

        public object Clone()
        {
            Scalar copy = (Scalar)MemberwiseClone();
            copy.a = (Scalar)a?.Clone();
            copy.b = (Scalar)b?.Clone();
            return copy;
        }

        public override string ToString()
        {
            switch (op)
            {
                case Op.Const: return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case Op.Param: return param.name;
                case Op.Add: return "(" + a + " + " + b + ")";
                case Op.Sub: return "(" + a + " - " + b + ")";
                case Op.Mul: return a + " * " + b;
                case Op.Div: return a + " / " + b;
                case Op.Neg: return "-" + a;
                case Op.Atan2: return "atan2(" + a + ", " + b + ")";
                default: return op.ToString().ToLowerInvariant() + "(" + a + ")";
            }
        }
    }
}
