/// <summary>
/// Orders the points for the divide-and-conquer Delaunay build of MeshBuilder: Sort puts them in
/// x-then-y order, and Alternate then regroups them so that every range the build splits at half
/// its count is cut on alternating axes (x at the top level, y one level down, and so on), with
/// ranges of two or three points left in x order. Median selection uses a seeded random pivot, so
/// the same seed gives the same order.
/// </summary>
internal sealed class VertexSorter
{
	private readonly TaggedPlanePoint[] points;

	private readonly System.Random random;

	private VertexSorter(TaggedPlanePoint[] points, int seed)
	{
		this.points = points;
		random = new System.Random(seed);
	}

	/// <summary>
	/// Sorts the whole array by x, ties by y.
	/// </summary>
	public static void Sort(TaggedPlanePoint[] points, int seed)
	{
		VertexSorter sorter = new VertexSorter(points, seed);
		sorter.SortRange(0, points.Length - 1);
	}

	/// <summary>
	/// Regroups the first count points of an x-sorted array for alternating cuts.
	/// </summary>
	public static void Alternate(TaggedPlanePoint[] points, int count, int seed)
	{
		VertexSorter sorter = new VertexSorter(points, seed);
		int divider = count >> 1;
		if (count - divider >= 2)
		{
			if (divider >= 2)
			{
				sorter.AlternateAxes(0, divider - 1, 1);
			}
			sorter.AlternateAxes(divider, count - 1, 1);
		}
	}

	private void AlternateAxes(int left, int right, int axis)
	{
		int size = right - left + 1;
		int divider = size >> 1;
		// Ranges of two or three points are built directly and must be in x order.
		if (size <= 3)
		{
			axis = 0;
		}
		Select(left, right, left + divider, axis);
		if (size - divider >= 2)
		{
			if (divider >= 2)
			{
				AlternateAxes(left, left + divider - 1, 1 - axis);
			}
			AlternateAxes(left + divider, right, 1 - axis);
		}
	}

	/// <summary>
	/// Compares by x then y on axis 0, by y then x on axis 1.
	/// </summary>
	private static int Compare(TaggedPlanePoint a, TaggedPlanePoint b, int axis)
	{
		double a1 = axis == 0 ? a.X : a.Y;
		double b1 = axis == 0 ? b.X : b.Y;
		if (a1 != b1)
		{
			return a1 < b1 ? -1 : 1;
		}
		double a2 = axis == 0 ? a.Y : a.X;
		double b2 = axis == 0 ? b.Y : b.X;
		if (a2 != b2)
		{
			return a2 < b2 ? -1 : 1;
		}
		return 0;
	}

	private void Swap(int i, int j)
	{
		TaggedPlanePoint t = points[i];
		points[i] = points[j];
		points[j] = t;
	}

	/// <summary>
	/// Lomuto partition of [left, right] around a random pivot; returns the pivot's final place.
	/// </summary>
	private int Partition(int left, int right, int axis)
	{
		Swap(left + random.Next(right - left + 1), right);
		TaggedPlanePoint pivot = points[right];
		int store = left;
		for (int i = left; i < right; i++)
		{
			if (Compare(points[i], pivot, axis) < 0)
			{
				Swap(i, store);
				store++;
			}
		}
		Swap(store, right);
		return store;
	}

	private void SortRange(int left, int right)
	{
		while (left < right)
		{
			int p = Partition(left, right, 0);
			// Recurse on the smaller side, loop on the larger.
			if (p - left < right - p)
			{
				SortRange(left, p - 1);
				left = p + 1;
			}
			else
			{
				SortRange(p + 1, right);
				right = p - 1;
			}
		}
	}

	/// <summary>
	/// Moves the point of rank median into place, with no greater point before it and no smaller
	/// point after it.
	/// </summary>
	private void Select(int left, int right, int median, int axis)
	{
		while (left < right)
		{
			int p = Partition(left, right, axis);
			if (p == median)
			{
				return;
			}
			if (p < median)
			{
				left = p + 1;
			}
			else
			{
				right = p - 1;
			}
		}
	}
}
