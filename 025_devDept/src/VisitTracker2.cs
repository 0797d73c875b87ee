/*
 * Appends each in-range index to a sequence the first time it is visited. The caller shares the
 * list of visited flags with this class.
 */
using System.Collections.Generic;

internal sealed class VisitTracker2
{
	private List<bool> visited;

	private IndexedSequence sequence;

	public VisitTracker2(IndexedSequence sequence, List<bool> visited)
	{
		this.sequence = sequence;
		this.visited = visited;
	}

	public void Visit(uint index)
	{
		// Indexes at or past the end of the list are ignored, and the list is not grown to fit
		// them.
		if (index < visited.Count && !visited[(int)index])
		{
			visited[(int)index] = true;
			sequence.Append(index);
		}
	}
}
