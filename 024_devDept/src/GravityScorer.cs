/*
 * A singleton mapper that sorts items by ascending average layer of all annotations nested under
 * their groups and items. It gives each item its new position through yhm. The work runs lazily,
 * so positions are assigned only as the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class GravityScorer : IItemSequenceMapper
{
	public GravityScorer()
	{
	}

	private static readonly GravityScorer _instance = new GravityScorer();

	public static GravityScorer GetInstance()
	{
		return _instance;
	}

	public IEnumerable<ItemRecord> MapItems(IReadOnlyList<ItemRecord> items)
	{
		int index = 0;
		foreach (ItemRecord item in items.OrderBy(GetScore))
		{
			item.yhm(index++);
			yield return item;
		}
	}

	double AverageLayer(ItemRecord item)
	{
		// Average throws on an empty sequence, so an item with no annotations makes the sort fail.
		return (from dataGroup in item.yhe()
				from dataItem in dataGroup.svy()
				from annotation in dataItem.abiz()
				select annotation).Average(annotation => annotation.GetLayer());
	}

	double GetScore(ItemRecord item)
	{
		return AverageLayer(item);
	}
}
