/*
 * Collects points in order and thins them. Simplify keeps an interior point only where the path
 * strays from a straight line by at least tolerance.
 */
using System.Collections.Generic;

internal sealed class SimplifiedPath<T0> : PathBuilderBase<T0> where T0 : Vector32
{
	public SimplifiedPath()
	{
		segments.Clear();
	}

	public override void AddItem(T0 item)
	{
		segments.AddLast(item);
	}

	public override void SetTolerance(double value)
	{
		tolerance = value;
	}

	/// <summary>
	/// Fewer than three points are left as is. The first and last points are always kept.
	/// </summary>
	public override void Simplify()
	{
		if (segments.Count < 3)
		{
			return;
		}
		LinkedList<T0> linkedList = new LinkedList<T0>();
		// LinkedList enumerators are structs, so assigning one copies its position, and anchor,
		// middle, current and previous move independently.
		LinkedList<T0>.Enumerator anchor = segments.GetEnumerator();
		anchor.MoveNext();
		LinkedList<T0>.Enumerator middle = segments.GetEnumerator();
		middle.MoveNext();
		middle.MoveNext();
		LinkedList<T0>.Enumerator current = middle;
		current.MoveNext();
		LinkedList<T0>.Enumerator previous = middle;
		linkedList.AddLast(anchor.Current);
		bool flag = true;
		while ((Vector32)current.Current != (Vector32)segments.Last.Value)
		{
			T0 val = (T0)((Vector32)current.Current - (Vector32)anchor.Current);
			// Middle is projected onto the line from anchor along current minus anchor. A distance
			// below tolerance lets the span grow, with middle advancing every second step to stay
			// near its centre.
			if (((Vector32)(T0)middle.Current.ProjectOntoLine3D((Vector32)anchor.Current, (Vector32)val) - (Vector32)middle.Current).Length() < tolerance)
			{
				previous = current;
				current.MoveNext();
				if (flag)
				{
					middle.MoveNext();
				}
				flag = !flag;
				continue;
			}
			// The last point that still fitted is kept and becomes the new anchor.
			linkedList.AddLast(previous.Current);
			anchor = previous;
			middle = current;
			previous = middle;
			current.MoveNext();
		}
		linkedList.AddLast(segments.Last.Value);
		segments = new LinkedList<T0>(linkedList);
	}
}
