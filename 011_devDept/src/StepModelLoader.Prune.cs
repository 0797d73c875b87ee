using System.Collections.Generic;

// The loader's pruning of empty models, moved unchanged out of StepModelLoader.cs: the STEP writer (StepExporter) calls it too.
internal sealed partial class StepModelLoader
{
	public static void PruneEmpty(ref List<ModelBuilder> pRootShapeRepresentationProxies, Dictionary<string, ModelBuilder> shapeRepresentationProxyByInstanceName)
	{
		if (pRootShapeRepresentationProxies == null || pRootShapeRepresentationProxies.Count <= 0)
		{
			return;
		}
		bool condition = false;
		List<ModelBuilder> list = new List<ModelBuilder>();
		foreach (ModelBuilder pRootShapeRepresentationProxy in pRootShapeRepresentationProxies)
		{
			if (HasContent(pRootShapeRepresentationProxy))
			{
				list.Add(pRootShapeRepresentationProxy);
			}
			else
			{
				shapeRepresentationProxyByInstanceName.Remove(pRootShapeRepresentationProxy.GetName());
				condition = true;
			}
		}
		if (condition)
		{
			PruneChildren(list, shapeRepresentationProxyByInstanceName);
		}
		pRootShapeRepresentationProxies = list;
	}

	public static bool HasContent(ModelBuilder pShapeRepresentationProxy)
	{
		if (pShapeRepresentationProxy.Groups.Count > 0 || pShapeRepresentationProxy.Bodies.Count > 0 || pShapeRepresentationProxy.Loops.Count > 0 || pShapeRepresentationProxy.Faces.Count > 0 || pShapeRepresentationProxy.Curves.Count > 0 || pShapeRepresentationProxy.Points.Count > 0)
		{
			return true;
		}
		return false;
	}

	private static void PruneChildren(List<ModelBuilder> rootShapeRepresentationProxies0, Dictionary<string, ModelBuilder> collection)
	{
		List<ModelBuilder> emptyModels = new List<ModelBuilder>();
		foreach (ModelBuilder item in rootShapeRepresentationProxies0)
		{
			if (item.Groups == null || item.Groups.Count <= 0)
			{
				continue;
			}
			List<CoordinateSystemInfo> missingGroups = new List<CoordinateSystemInfo>();
			foreach (CoordinateSystemInfo pItemProxy in item.Groups)
			{
				if (!collection.TryGetValue(pItemProxy.GetName(), out _))
				{
					missingGroups.Add(pItemProxy);
				}
			}
			if (missingGroups.Count > 0)
			{
				foreach (CoordinateSystemInfo item2 in missingGroups)
				{
					item.Groups.Remove(item2);
				}
			}
			if (!HasContent(item))
			{
				emptyModels.Add(item);
			}
		}
		if (emptyModels.Count <= 0)
		{
			return;
		}
		foreach (ModelBuilder item3 in emptyModels)
		{
			rootShapeRepresentationProxies0.Remove(item3);
			collection.Remove(item3.GetName());
		}
		// The recursion ends when one pass removes nothing, and each pass removes at least one
		// model, so the number of passes is bounded by the number of models.
		PruneChildren(rootShapeRepresentationProxies0, collection);
	}
}
