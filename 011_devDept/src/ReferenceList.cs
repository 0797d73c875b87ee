/*
 * Keeps a root's own Items2 list beside the inherited Children. ClearItems, also run by the
 * finalizer, empties both lists.
 */
using System.Collections.Generic;

	internal sealed class PolyTreeRoot : TreeNode2
    {
        internal List<TreeNode2> Items2 = new List<TreeNode2>();
        public PolyTreeRoot()
        {
        }
        public List<TreeNode2> GetItems2()
        {
            return Items2;
        }
        ~PolyTreeRoot()
        {
            ClearItems();
        }
        public void ClearItems()
        {
            for (int i = 0; i < Items2.Count; i++)
            {
                Items2[i] = null;
            }
            Items2.Clear();
            Children.Clear();
        }
        public TreeNode2 GetHead()
        {
            if (Children.Count > 0)
                return Children[0];
            return null;
        }
        public int GetCount()
        {
            int ret = Items2.Count;
            // One item is left out of the count when the first child is not the same object as the
            // first item; for example, three items then give 2.
            if (ret > 0 && (object)Children[0] != (object)Items2[0])
                ret--;
            return ret;
        }
    }
