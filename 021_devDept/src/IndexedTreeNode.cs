/*
 * A tree node whose descendants are reached by a path of child indices, each index picking a child
 * of the node reached so far; an empty path returns the node itself.
 */
using System.Collections.Generic;

internal class IndexedTreeNode
{
    protected IndexedTreeNode[] children;

    public IndexedTreeNode()
    {
    }

    /// <summary>
    /// Path [2, 0] returns children[2].children[0]; an index out of range throws.
    /// </summary>
    internal IndexedTreeNode FindByPath(List<int> indexi)
    {
        IndexedTreeNode currNode = this;

        for (int i = 0; i < indexi.Count; i++)
        {
            currNode = currNode.children[indexi[i]];
        }

        return currNode;
    }

    /// <summary>
    /// Same walk over a linked list: the first value picks from this node's children, and each
    /// later value picks from the previous result.
    /// </summary>
    internal IndexedTreeNode FindByPath(LinkedList<int> indexi)
    {
        LinkedListNode<int> current = indexi.First;

        if (current != null)
        {
            IndexedTreeNode node = children[current.Value];
            while (current.Next != null)
            {
                current = current.Next;
                node = node.children[current.Value];
            }

            return node;
        }
        else
        {
            return this;
        }
    }
}
