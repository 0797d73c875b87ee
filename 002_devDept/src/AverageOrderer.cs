/*
 * Shared stateless instance that sorts ranges by average hjc value and assigns each range a
 * position, 0, 1, 2 and so on, as it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class AverageOrderer : IRangeProcessor
{
	private static readonly AverageOrderer s_Instance = new AverageOrderer();

	public static AverageOrderer GetInstance()
	{
		return s_Instance;
	}

	public IEnumerable<CompositeBounds> Process(IReadOnlyList<CompositeBounds> items)
	{
		int index = 0;

		foreach (CompositeBounds item in items.OrderBy(e => this.getAverageIndex(e)))
		{
			item.MoveCursor(index++);

			yield return item;
		}
	}

	private double getAverageIndex(CompositeBounds item)
	{
		// LINQ Average throws if a range yields no values.
		return item.GetItems().SelectMany(f => f.gnx()).SelectMany(l => l.ztm()).Average(v => v.hjc());
	}
}
