/*
 * Walks down a tree of TreeNode3 nodes by following a path of child positions, one per level, and
 * returns the node reached. An empty path returns the starting node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

internal class TreeNode3
{
    protected TreeNode3[] children;

    public TreeNode3()
    {
    }

    internal TreeNode3 Descend(System.Collections.Generic.List<int> branchIndexes)
    {
        TreeNode3 t = this;

        for (int i = 0; i < branchIndexes.Count; i++)
        {
            t = t.children[branchIndexes[i]];
        }

        return t;
    }

    /// <summary>
    /// The linked-list form takes its first step from this node's children before looping, so the
    /// path [2, 0] returns children[2].children[0].
    /// </summary>
    internal TreeNode3 Descend( System.Collections.Generic.LinkedList<int> branchIndexes )
    {
        var first = branchIndexes.First;

        if (first != null)
        {
            TreeNode3 t = children[first.Value];

            while (first.Next != null)
            {
                first = first.Next;
                t = t.children[first.Value];
            }

            return t;
        }

        return this;
    }
}
