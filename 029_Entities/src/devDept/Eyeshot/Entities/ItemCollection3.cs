/*
 * Wraps the list returned by bxsl() in members typed for ListItem, each forwarding straight to
 * that list's matching call; the two AddRange overloads add element by element through Add4.
 */
using System;
using System.Collections;

namespace devDept.Eyeshot.Entities
{
    [Serializable]
    internal sealed class ItemCollection3 : ItemCollectionBase
    {
        public ItemCollection3()
        {
        }

        [System.Runtime.CompilerServices.IndexerName("Item")]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ListItem this[int index]
        {
            // The as cast yields null instead of throwing when the stored element is not a
            // ListItem.
            get { return bxsl()[index] as ListItem; }
            set { bxsl()[index] = value; }
        }

        public int Add4(ListItem item)
        {
            // Returns the position the underlying list reports for the new item.
            return bxsl().Add(item);
        }

        public void AddRange(ListItem[] items)
        {
            // A null array is ignored, so nothing is added and no exception is raised.
            if (items == null)
            {
                return;
            }
            foreach (ListItem item in items)
            {
                Add4(item);
            }
        }

        public void AddRange(ItemCollection3 items)
        {
            // A null source is ignored; otherwise items are appended one at a time in enumeration
            // order.
            if (items == null)
            {
                return;
            }
            foreach (ListItem item in (IEnumerable)items)
            {
                Add4(item);
            }
        }

        public void Insert4(int index, ListItem item)
        {
            bxsl().Insert(index, item);
        }

        public void Remove4(ListItem item)
        {
            bxsl().Remove(item);
        }

        public void CopyTo4(ListItem[] array, int index)
        {
            bxsl().CopyTo(array, index);
        }

        public int IndexOf4(ListItem item)
        {
            return bxsl().IndexOf(item);
        }

        public bool Contains4(ListItem item)
        {
            return bxsl().Contains(item);
        }
    }
}
