/*
 * Groups stack handlers that act on the execution context's stack: pop, index, swap, collect, roll
 * and duplicate. Where a handler needs a count, index or shift, that value is popped from the top
 * before the items it refers to. The outer class only groups the handlers and has a private
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class StackOperations
{
    private StackOperations()
    {
    }

    internal sealed class PopOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            context.GetStack().Pop();
        }
    }

    internal sealed class IndexOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            // Convert.ToInt32 accepts any convertible numeric type, whereas the collect and roll
            // handlers unbox with an int cast.
            int index = Convert.ToInt32(context.GetStack().Pop());
            if (index < 0)
            {
                throw new ArgumentException(StringTable.GetString(873889600) + index.ToString());
            }

            // The element is copied, not removed, so the stack grows by one.
            context.GetStack().Push(context.GetStack().ElementAt(index));
        }
    }

    internal sealed class SwapOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            // Pushing top before below leaves the two exchanged.
            object top = context.GetStack().Pop();
            object below = context.GetStack().Pop();
            context.GetStack().Push(top);
            context.GetStack().Push(below);
        }
    }

    internal sealed class CollectOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            // The cast unboxes, so the popped value must be a boxed int exactly.
            int count = (int)context.GetStack().Pop();
            if (count > 0)
            {
                int depth = context.GetStack().Count;
                // The depth is taken after the count is popped. With depth 5 and count 2, the
                // items at list positions 2 and 3 are copied and pushed back on top.
                List<object> items = context.GetStack().ToList().GetRange(depth - count - 1, count);
                context.PushAll(items);
            }
        }
    }

    internal sealed class RollOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            // Shift is popped first, then the count of items taking part.
            int shift = (int)context.GetStack().Pop();
            int count = (int)context.GetStack().Pop();
            // A zero shift returns after both values are gone and before the count is checked.
            if (shift == 0)
            {
                return;
            }

            if (count < 0)
            {
                throw new ArgumentException(StringTable.GetString(873889600) + count.ToString());
            }

            List<object> moved = new List<object>();
            List<object> rest = new List<object>();
            if (shift < 0)
            {
                // For count 3 and shift -1, two items are popped into rest and one into moved,
                // then rest is pushed followed by moved.
                int remaining = count + shift;
                for (int i = 0; i < remaining; i++)
                {
                    rest.Add(context.GetStack().Pop());
                }

                for (int i = shift; i < 0; i++)
                {
                    moved.Add(context.GetStack().Pop());
                }

                context.PushAll(rest);
                context.PushAll(moved);
                return;
            }

            // For count 3 and shift 1, one item is popped into moved and two into rest, then moved
            // is pushed followed by rest.
            int others = count - shift;
            for (int i = shift; i > 0; i--)
            {
                moved.Add(context.GetStack().Pop());
            }

            for (int i = 0; i < others; i++)
            {
                rest.Add(context.GetStack().Pop());
            }

            context.PushAll(moved);
            context.PushAll(rest);
        }
    }

    internal sealed class DuplicateOperation : IRequestHandler
    {
        public void Handle(ExecutionContext context)
        {
            // Peek leaves the top in place, so pushing it duplicates it.
            context.GetStack().Push(context.GetStack().Peek());
        }
    }
}
