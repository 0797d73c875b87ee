/*
 * Implements operators over the stack returned by A_0.hjc(), where each handler pops its operands
 * and pushes one result. Bool and int values are accepted, and And, Or and Xor act bitwise on
 * ints. Negate and the binary operators throw InvalidCastException for any other combination of
 * types.
 */
using System;

internal sealed class Operators
{
    private Operators()
    {
    }
    internal sealed class NegateOperator : IRequestHandler
    {
        public NegateOperator()
        {
        }
        /// <summary>
        /// A bool is logically inverted and an int is arithmetically negated, and the result is
        /// pushed back as the same type.
        /// </summary>
        public void Handle(ExecutionContext A_0)
        {
            object obj;
            obj = A_0.hjc().Pop();
            if (obj is bool)
            {
                bool a;
                bool b;
                a = (bool)obj;
                b = !a;
                A_0.hjc().Push(b);
            }
            else if (obj is int)
            {
                int c;
                int d;
                c = (int)obj;
                d = (-c);
                A_0.hjc().Push(d);
            }
            else
            {
                throw new InvalidCastException(StringTable.lha(873888240));
            }
        }
    }
    internal sealed class OrOperator : Operators.BinaryOperator
    {
        public OrOperator()
        {
        }
        /// <summary>
        /// Both operands have already been popped and evaluated, so the short-circuit skips no work
        /// here.
        /// </summary>
        protected override bool ApplyBool(bool A_0, bool A_1)
        {
            return A_0 || A_1;
        }
        protected override int ApplyInt(int A_0, int A_1)
        {
            return A_0 | A_1;
        }
    }
    internal sealed class ShiftOperator : IRequestHandler
    {
        public ShiftOperator()
        {
        }
        /// <summary>
        /// The top value is the shift count and the value below it is the number to shift. A
        /// negative count shifts right by its magnitude, so pushing 8 then -2 gives 8 &gt;&gt; 2 =
        /// 2, and pushing 1 then 3 gives 8. C# uses only the low five bits of the count, so a count
        /// of 33 shifts by 1.
        /// </summary>
        public void Handle(ExecutionContext A_0)
        {
            int a;
            int b;
            a = System.Convert.ToInt32(A_0.hjc().Pop());
            b = System.Convert.ToInt32(A_0.hjc().Pop());
            if (a < 0)
            {
                int c;
                c = b >> Math.Abs(a);
                A_0.hjc().Push(c);
            }
            else
            {
                int d;
                d = b << a;
                A_0.hjc().Push(d);
            }
        }
    }
    internal sealed class PushTrueOperator : IRequestHandler
    {
        public PushTrueOperator()
        {
        }
        public void Handle(ExecutionContext A_0)
        {
            A_0.hjc().Push(true);
        }
    }
    internal sealed class PushFalseOperator : IRequestHandler
    {
        public PushFalseOperator()
        {
        }
        public void Handle(ExecutionContext A_0)
        {
            A_0.hjc().Push(false);
        }
    }
    internal sealed class AndOperator : Operators.BinaryOperator
    {
        public AndOperator()
        {
        }
        protected override bool ApplyBool(bool A_0, bool A_1)
        {
            return A_0 && A_1;
        }
        protected override int ApplyInt(int A_0, int A_1)
        {
            return A_0 & A_1;
        }
    }
    internal sealed class XorOperator : Operators.BinaryOperator
    {
        public XorOperator()
        {
        }
        protected override bool ApplyBool(bool A_0, bool A_1)
        {
            return A_0 ^ A_1;
        }
        protected override int ApplyInt(int A_0, int A_1)
        {
            return A_0 ^ A_1;
        }
    }
    /// <summary>
    /// Holds the shared pop, type-check and push sequence, so each subclass supplies only its bool
    /// and int functions.
    /// </summary>
    internal abstract class BinaryOperator : IRequestHandler
    {
        protected abstract bool ApplyBool(bool p0, bool p1);
        protected abstract int ApplyInt(int p0, int p1);
        protected BinaryOperator()
        {
        }
        public void Handle(ExecutionContext A_0)
        {
            object a;
            object b;
            a = A_0.hjc().Pop();
            // The top value is the right operand, so ApplyBool and ApplyInt receive their operands
            // in push order.
            b = A_0.hjc().Pop();
            if (b is bool)
            {
                bool c;
                c = (bool)b;
                if (a is bool)
                {
                    bool d;
                    bool e;
                    d = (bool)a;
                    e = this.ApplyBool(c, d);
                    A_0.hjc().Push(e);
                    return;
                }
            }
            if (b is int)
            {
                int f;
                f = (int)b;
                if (a is int)
                {
                    int g;
                    int h;
                    g = (int)a;
                    h = this.ApplyInt(f, g);
                    A_0.hjc().Push(h);
                    return;
                }
            }
            // Reached when the two values are not both bool or both int, for example a bool paired
            // with an int.
            throw new InvalidCastException(StringTable.lha(873888164));
        }
    }
}
