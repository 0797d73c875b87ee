using System;

internal sealed class Comparisons
{
    /// <summary>
    /// The private constructor means the outer class only groups the nested handlers.
    /// </summary>
    private Comparisons()
    {
    }

    internal sealed class GreaterOrEqualOperator : NumericComparison
    {
        protected override bool CompareNumbers(double left, double right)
        {
            return left >= right;
        }
    }

    internal sealed class GreaterThanOperator : NumericComparison
    {
        protected override bool CompareNumbers(double left, double right)
        {
            return left > right;
        }
    }

    internal sealed class LessThanOperator : NumericComparison
    {
        protected override bool CompareNumbers(double left, double right)
        {
            return left < right;
        }
    }

    internal sealed class NotEqualOperator : EqualityComparison
    {
        protected override bool AreEqual(object left, object right)
        {
            return !base.AreEqual(left, right);
        }
    }

    internal abstract class NumericComparison : IItemHandler
    {
        protected abstract bool CompareNumbers(double left, double right);

        public void HandleItem(ExecutionContext context)
        {
            // The operand pushed last is the right one, so it is popped first; pushing 3 then 5
            // makes GreaterThanOperator evaluate 3 > 5 and push false.
            object right = context.wua().Pop();
            double leftValue = Convert.ToDouble(context.wua().Pop());
            double rightValue = Convert.ToDouble(right);
            bool result = CompareNumbers(leftValue, rightValue);
            context.wua().Push(result);
        }
    }

    internal class EqualityComparison : IItemHandler
    {
        public void HandleItem(ExecutionContext context)
        {
            object right = context.wua().Pop();
            object left = context.wua().Pop();
            bool result = AreEqual(left, right);
            context.wua().Push(result);
        }

        protected virtual bool AreEqual(object left, object right)
        {
            // Two doubles compare through double.Equals, under which NaN equals NaN; any other
            // pair uses left.Equals, so a null left operand throws and a boxed int 1 does not
            // equal a boxed double 1.0.
            if (left is double leftNumber && right is double rightNumber)
            {
                return leftNumber.Equals(rightNumber);
            }
            return left.Equals(right);
        }
    }

    internal sealed class LessOrEqualOperator : NumericComparison
    {
        protected override bool CompareNumbers(double left, double right)
        {
            return left <= right;
        }
    }
}
