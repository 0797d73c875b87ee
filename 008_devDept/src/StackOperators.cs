using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

internal sealed class StackOperators
{
    /// <summary>
    /// Only a container for the operator classes; it is never instantiated.
    /// </summary>
    private StackOperators()
    {
    }

    internal sealed class PushTrueOperation : IItemHandler
    {
        public PushTrueOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            plas.GetStack().Push(true);
        }
    }

    internal sealed class NegateOperation : IItemHandler
    {
        public NegateOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // A bool is logically inverted and an int is arithmetically negated. Any other type
            // throws. Negating int.MinValue gives int.MinValue in the default unchecked context.
            object obj = plas.GetStack().Pop();

            if (obj is bool)
            {
                bool flag = (bool)obj;
                bool flag2 = !flag;
                plas.GetStack().Push(flag2);
                return;
            }

            if (obj is int)
            {
                int num = (int)obj;
                int num2 = -num;
                plas.GetStack().Push(num2);
                return;
            }

            throw new InvalidCastException(ResourceStrings.GetString(984698289));
        }
    }

    internal sealed class ShiftOperation : IItemHandler
    {
        public ShiftOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // The top of the stack is the shift count and the entry below it is the value.
            // Convert.ToInt32 also accepts a bool, as 0 or 1.
            int num = Convert.ToInt32(plas.GetStack().Pop());

            int num2 = Convert.ToInt32(plas.GetStack().Pop());

            // A negative count shifts right arithmetically. For example, value 8 with count -2
            // gives 2, and with count 3 gives 64. C# uses only the low five bits of the count, so
            // a count of 32 leaves the value unchanged.
            if (num < 0)
            {
                int num3 = num2 >> Math.Abs(num);
                plas.GetStack().Push(num3);
            }
            else
            {
                int num4 = num2 << num;
                plas.GetStack().Push(num4);
            }
        }
    }

    internal abstract class BinaryOperation : IItemHandler
    {
        protected BinaryOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            // The top entry is the right operand and the one beneath is the left. Both must be
            // bool or both int; a mixed pair throws after both have been popped.
            object obj = plas.GetStack().Pop();
            object obj2 = plas.GetStack().Pop();

            if (obj2 is bool)
            {
                bool flag = (bool)obj2;
                
                if (obj is bool)
                {
                    bool flag2 = (bool)obj;
                    bool flag3 = ApplyBool(flag, flag2);
                    plas.GetStack().Push(flag3);
                    return;
                }
            }

            if (obj2 is int)
            {
                int num = (int)obj2;
                
                if (obj is int)
                {
                    int num2 = (int)obj;
                    int num3 = ApplyInt(num, num2);
                    plas.GetStack().Push(num3);
                    return;
                }
            }

            throw new InvalidCastException(ResourceStrings.GetString(984698269));
        }

        protected abstract bool ApplyBool(bool i1, bool i2);

        protected abstract int ApplyInt(int i1, int i2);
    }

    internal sealed class OrOperation : BinaryOperation
    {
        public OrOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 | i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 | i2;
        }
    }

    internal sealed class XorOperation : BinaryOperation
    {
        public XorOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 ^ i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 ^ i2;
        }
    }

    internal sealed class AndOperation : BinaryOperation
    {
        public AndOperation()
        {
        }

        protected override bool ApplyBool(bool i1, bool i2)
        {
            return i1 & i2;
        }

        protected override int ApplyInt(int i1, int i2)
        {
            return i1 & i2;
        }
    }

    internal sealed class PushFalseOperation : IItemHandler
    {
        public PushFalseOperation()
        {
        }

        public void HandleItem(ExecutionContext plas)
        {
            plas.GetStack().Push(false);
        }
    }
}
