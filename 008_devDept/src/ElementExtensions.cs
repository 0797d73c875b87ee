/*
 * Flattens a forest into a list that holds each parent directly before its subtree. Nodes are
 * visited breadth-first, and each node is inserted at a computed position rather than appended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
internal static class ElementExtensions
{
    /// <summary>
    /// The selector must be a property access such as x =&gt; x.Children, because its body is cast
    /// to MemberExpression and its member to PropertyInfo; any other lambda throws
    /// InvalidCastException. A property that returns null counts as having no children.
    /// </summary>
    public static List<T> ExpandTree<T>(this IEnumerable<T> roots,
        Expression<Func<T, IEnumerable<T>>> childrenSelector)
    {
        var result = new List<T>();
        var queue = new Queue<(int, T, int)>(roots.Select(root => (0, root, 0)));
        int offset = 0, lastDepth = 0;
        System.Reflection.PropertyInfo property = (System.Reflection.PropertyInfo)((MemberExpression)childrenSelector.Body).Member;
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            if (current.Item3 != lastDepth)
            {
                offset = 0;
            }

            // Item1 is the position just after the parent, and offset counts the nodes already
            // inserted at this depth. Example with roots A(A1,A2) and B(B1): A goes to 0 and B to
            // 1; at depth 1 the offset resets, so A1 goes to 1, A2 to 2 and B1 to 2+2=4, giving
            // A,A1,A2,B,B1.
            int position = current.Item1 + offset++;
            result.Insert(position, current.Item2);
            foreach (T child in property.GetValue(current.Item2) as IEnumerable<T> ?? Enumerable.Empty<T>())
            {
                queue.Enqueue((position + 1, child, current.Item3 + 1));
            }

            lastDepth = current.Item3;
        }

        return result;
    }
}
