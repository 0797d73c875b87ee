/*
 * Generic binary tree node with parent, left and right links, a level, a weight, an index, and a
 * linked list of items copied from the list given at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class TreeNode<T0> : IDisposable
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Int32 Index;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Int32 Level;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Double Weight;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNode<T0> Parent;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNode<T0> Left;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public TreeNode<T0> Right;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public LinkedList<T0> Items;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    public Boolean HasItems;

    /// <summary>
    /// Leaf1 becomes Parent, Leaf2 becomes Left, Qnode becomes Right, and Last becomes Index.
    /// </summary>
    public TreeNode(Int32 Depth, Double Distance,
      TreeNode<T0> Leaf1, TreeNode<T0> Leaf2, TreeNode<T0> Qnode, LinkedList<T0> Ids, Int32 Last)
    {
        Level = Depth;
        Weight = Distance;
        Parent = Leaf1;
        Left = Leaf2;
        Right = Qnode;
        Items = new LinkedList<T0>();
        Index = Last;
        HasItems = false;
        // HasItems is true whenever Ids is non-null, even if it is empty. The items are copied, so
        // later changes to Ids do not reach this node.
        if (Ids != null)
        {
            HasItems = true;
            foreach (T0 Id in Ids)
            {
                Items.AddLast(new LinkedListNode<T0>(Id));
            }
        }
    }

    /// <summary>
    /// Recursively disposes the Left and Right subtrees, never the Parent, and leaves the links and
    /// Items as they are.
    /// </summary>
    public void Dispose()
    {
        if (Left != null && Left != null)
        {
            Left.Dispose();
        }

        if (Right != null && Right != null)
        {
            Right.Dispose();
        }
    }

    public override String ToString()
    {
        return StringLookup.GetString(1159972911) + Level.ToString() + StringLookup.GetString(1159972927) + Weight.ToString();
    }

}
