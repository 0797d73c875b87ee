/*
 * Min-heap of BinaryNode ordered by GetWeight and stored in a list with 1-based arithmetic:
 * position i, stored at list index i-1, has its parent at i/2 and its children at 2i and 2i+1.
 * Dequeue returns a lightest node, or null when the queue is empty.
 */
using System.Collections.Generic;

internal sealed class PriorityQueue
{
	private List<BinaryNode> heap;

	public PriorityQueue()
	{
		heap = new List<BinaryNode>();
	}

	public int Count()
	{
		return heap.Count;
	}

	public void Enqueue(BinaryNode node)
	{
		heap.Add(node);
		int index;
		// Sift-up: a fourth node compares with position 2. Parents are moved down while they are
		// strictly heavier, so on a tie the new node stays below.
		for (index = heap.Count; index != 1 && heap[index / 2 - 1].GetWeight() > node.GetWeight(); index /= 2)
		{
			heap[index - 1] = heap[index / 2 - 1];
		}
		heap[index - 1] = node;
	}

	private void RemoveTop()
	{
		if (heap.Count == 0)
		{
			return;
		}
		int count = heap.Count;
		BinaryNode last = heap[count - 1];
		int index = 1;
		int child = 2;
		// remaining leaves out the last slot, whose node is being moved into the hole.
		int remaining = count - 1;
		while (child <= remaining)
		{
			// child < remaining confirms the right sibling exists before choosing the lighter
			// child.
			if (child < remaining && heap[child - 1].GetWeight() > heap[child].GetWeight())
			{
				child++;
			}
			// The comparison is strict, so on equal weights the moved node keeps sinking.
			if (last.GetWeight() < heap[child - 1].GetWeight())
			{
				break;
			}
			heap[index - 1] = heap[child - 1];
			index = child;
			child *= 2;
		}
		heap[index - 1] = last;
		// index never goes past remaining except when count is 1, so the last slot holds only a
		// stale copy and can be dropped.
		heap.RemoveAt(heap.Count - 1);
	}

	public BinaryNode Dequeue()
	{
		if (heap.Count == 0)
		{
			return null;
		}
		BinaryNode result = heap[0];
		RemoveTop();
		return result;
	}
}
