/*
 * Binary min-heap ordered by the value each item returns from __nb0000cc66d93720e80a002ab. Enqueue
 * moves a new item up the heap. Dequeue takes the root, and RemoveTop then moves the last item
 * down from the root into the gap. The loops count positions from 1 and read the list at
 * position-1, so the parent of position p is p/2. Items with equal keys come out in no fixed
 * order.
 */
using System.Collections.Generic;

internal sealed class PriorityQueue
{
	private List<PriorityItem> items = new List<PriorityItem>();

	public int Count()
	{
		return items.Count;
	}

	public void Enqueue(PriorityItem item)
	{
		items.Add(item);
		int position = items.Count;
		// Example: adding a sixth item gives position 6, whose parent is position 3, held at list
		// index 2.
		while (position != 1 && items[position / 2 - 1].__nb0000cc66d93720e80a002ab() > item.__nb0000cc66d93720e80a002ab())
		{
			items[position - 1] = items[position / 2 - 1];
			position /= 2;
		}
		items[position - 1] = item;
	}

	private void RemoveTop()
	{
		if (items.Count != 0)
		{
			int size = items.Count;
			PriorityItem last = items[size - 1];
			int parent = 1;
			int child = 2;
			// The last slot is left out of the search, so the last item is never compared with
			// itself.
			size--;
			while (child <= size)
			{
				// The test child < size makes sure a right child exists before the smaller of the
				// two children is chosen.
				if (child < size && items[child - 1].__nb0000cc66d93720e80a002ab() > items[child].__nb0000cc66d93720e80a002ab())
				{
					child++;
				}
				if (last.__nb0000cc66d93720e80a002ab() < items[child - 1].__nb0000cc66d93720e80a002ab())
				{
					break;
				}
				items[parent - 1] = items[child - 1];
				parent = child;
				child *= 2;
			}
			// The last item fills the final gap, and the now-duplicate tail entry is removed.
			items[parent - 1] = last;
			items.RemoveAt(items.Count - 1);
		}
	}

	public PriorityItem Dequeue()
	{
		if (items.Count == 0)
		{
			// An empty queue returns null instead of throwing.
			return null;
		}
		PriorityItem result = items[0];
		RemoveTop();
		return result;
	}
}
