/*
 * Stack-based branch operations: each handler pops its operands from the stack obtained through
 * wua, in reverse of the order they were pushed.
 */
using System;

internal sealed class InstructionSet
{
    private InstructionSet()
    {
    }

    internal sealed class ConditionalBranchOp : IItemHandler
    {
        public void HandleItem(ExecutionContext context)
        {
            // The false branch is on top, then the true branch, then the condition, so callers
            // push condition, true macro, false macro.
            Macro falseBranch = (Macro)context.wua().Pop();
            Macro trueBranch = (Macro)context.wua().Pop();
            if (Convert.ToBoolean(context.wua().Pop()))
            {
                trueBranch.Execute(context);
                return;
            }

            falseBranch.Execute(context);
        }
    }

    internal sealed class ConditionalJumpOp : IItemHandler
    {
        public void HandleItem(ExecutionContext context)
        {
            Macro body = (Macro)context.wua().Pop();
            // Here the condition must be a boxed bool; the cast throws for any other type, unlike
            // Convert.ToBoolean above.
            if ((bool)context.wua().Pop())
            {
                body.Execute(context);
            }
        }
    }
}
