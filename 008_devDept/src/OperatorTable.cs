/*
 * Registers a named handler whose callback pops an operation code, an operand count and then that
 * many operands from the state's primary buffer, and acts on the code. Code 0 turns seven pending
 * points into two relative curves and empties the pending list. Codes 1 and 2 push the current
 * point onto the secondary buffer. Code 3 and any other code replace the secondary buffer's
 * contents with the popped operands.
 */
using System;
using System.Collections.Generic;

internal static class OperatorTable
{
    /// <summary>
    /// Gets the operator priority.
    /// </summary>
    public static readonly byte Priority = 12;

    /// <summary>
    /// Gets the optional level for this operator.
    /// </summary>
    public static readonly byte? OptionalLevel = 16;

    private static readonly bool Enabled = false;
    private static readonly bool Verbose = false;

    private static readonly NamedHandler Handler = new NamedHandler(
        ResourceStrings.GetString(984707113),
        ExecuteOperator);

    public static bool IsEnabled() => Enabled;

    public static bool IsVerbose() => Verbose;

    public static NamedHandler GetHandler() => Handler;

    /// <summary>
    /// Reads the operation and its operands from the primary buffer and executes it.
    /// </summary>
    /// <param name="state">The current operator state.</param>
    public static void ExecuteOperator(ItemIndex state)
    {
        // The pop order is fixed. The operation code must be on top, with the count below it and
        // the operands below that. Operands are kept in the order they are popped.
        int operation = (int)state.GetPrimaryBuffer().Pop();
        int operandCount = (int)state.GetPrimaryBuffer().Pop();
        List<double> operands = new List<double>(operandCount);

        for (int index = 0; index < operandCount; index++)
        {
            operands.Add(state.GetPrimaryBuffer().Pop());
        }

        switch (operation)
        {
            case 0:
            {
                state.SetIsActive(false);
                // Fewer than seven pending points throws, but only after the active flag has
                // already been set to false.
                if (state.GetPending().Count < 7)
                {
                    throw new NotSupportedException(ResourceStrings.GetString(984707285));
                }

                Point2D2 current = state.GetCurrentItem();
                // Start is pending[0] offset by the current point. End adds pending[1] to start
                // and then subtracts the current point again. For example, with current (10,10),
                // pending[0] (1,2) and pending[1] (3,4), start is (11,12) and end is (4,6).
                Point2D2 start = state.GetPending()[0].Offset(current.GetX(), current.GetY());
                Point2D2 end = state.GetPending()[1].Offset(start.GetX(), start.GetY());
                end = end.Offset(-current.GetX(), -current.GetY());

                // Each curve call is preceded by three pushed points, six numbers in all: end,
                // pending[2] and pending[3] for the first curve, then pending[4] to pending[6] for
                // the second.
                Push(state.GetPrimaryBuffer(), end);
                Push(state.GetPrimaryBuffer(), state.GetPending()[2]);
                Push(state.GetPrimaryBuffer(), state.GetPending()[3]);
                PathDefaults.ApplyRelativeCurve(state);

                Push(state.GetPrimaryBuffer(), state.GetPending()[4]);
                Push(state.GetPrimaryBuffer(), state.GetPending()[5]);
                Push(state.GetPrimaryBuffer(), state.GetPending()[6]);
                PathDefaults.ApplyRelativeCurve(state);
                state.ClearPending();
                return;
            }

            case 1:
                // Code 1 clears the buffer before pushing, so the current point becomes its only
                // content. Code 2 appends to whatever is already there.
                state.GetSecondaryBuffer().Clear();
                Push(state.GetSecondaryBuffer(), state.GetCurrentItem());
                state.SetIsActive(true);
                return;

            case 2:
                Push(state.GetSecondaryBuffer(), state.GetCurrentItem());
                return;

            case 3:
                // Code 3 accepts exactly one operand, and any other count throws.
                if (operands.Count != 1)
                {
                    throw new InvalidOperationException(ResourceStrings.GetString(984707214));
                }

                state.GetSecondaryBuffer().Clear();
                state.GetSecondaryBuffer().Push(operands[0]);
                return;

            default:
                state.GetSecondaryBuffer().Clear();
                for (int index = 0; index < operands.Count; index++)
                {
                    state.GetSecondaryBuffer().Push(operands[index]);
                }

                return;
        }
    }

    /// <summary>
    /// Writes a point as two numbers, x first and then y.
    /// </summary>
    private static void Push(BufferQueue queue, Point2D2 point)
    {
        queue.Push(point.GetX());
        queue.Push(point.GetY());
    }
}
