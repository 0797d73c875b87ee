/*
 * Binary min-heap of QueueItem stored in a List with 1-based index arithmetic. Position n has its
 * parent at n / 2 and its children at 2n and 2n + 1. The lowest priority therefore stays at index
 * 0, which Dequeue returns, or null when the queue is empty.
 */
using System.Collections.Generic;

internal sealed class PriorityQueue
{
	private List<QueueItem> items;

	public PriorityQueue()
	{
		items = new List<QueueItem>();
	}

	public int GetCount()
	{
		return items.Count;
	}

	public void Enqueue(QueueItem item)
	{
		items.Add(item);
		int num = items.Count;
		// Sift up: parents with a higher priority move down until the slot fits. An equal priority
		// stops the climb.
		while (num != 1 && items[num / 2 - 1].GetPriority() > item.GetPriority())
		{
			items[num - 1] = items[num / 2 - 1];
			num /= 2;
		}
		items[num - 1] = item;
	}

	private void RemoveTop()
	{
		if (items.Count == 0)
		{
			return;
		}
		int num = items.Count;
		QueueItem last = items[num - 1];
		int num2 = 1;
		int num3 = 2;
		num--;
		while (num3 <= num)
		{
			// Follows the child with the lower priority, taking the left one on a tie. The former
			// last item settles where neither child is lower.
			if (num3 < num && items[num3 - 1].GetPriority() > items[num3].GetPriority())
			{
				num3++;
			}
			if (!(last.GetPriority() >= items[num3 - 1].GetPriority()))
			{
				break;
			}
			items[num2 - 1] = items[num3 - 1];
			num2 = num3;
			num3 *= 2;
		}
		items[num2 - 1] = last;
		items.RemoveAt(items.Count - 1);
	}

	public QueueItem Dequeue()
	{
		if (items.Count == 0)
		{
			return null;
		}
		QueueItem result = items[0];
		RemoveTop();
		return result;
	}
}
