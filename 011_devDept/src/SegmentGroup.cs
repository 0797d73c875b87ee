/*
 * Gathers the CartesianPointData members of each non-empty IndexedSection into a named PointGroup
 * of HomogeneousPoint values, and writes each group through the exporter. Members of other types
 * are skipped. A group is still added when none of its members are points, and such a group then
 * writes nothing. WriteSummary writes every point entity first, then one group entity that lists
 * their ids, and returns that entity's id, or 0 if nothing was written.
 */
using System;
using System.Collections.Generic;

internal sealed class PointGroup
{
	private string name;

	private List<HomogeneousPoint> items;

	internal PointGroup()
	{
		this.items = new List<HomogeneousPoint>();
	}

	private string GetName()
	{
		return this.name;
	}

	private void SetName(string value)
	{
		this.name = value;
	}

	public void GetItems(ref List<HomogeneousPoint> result)
	{
		// Hands out the group's own list, so changes made by the caller affect the group.
		result = this.items;
	}

	internal static void BuildGroups(Dictionary<int, Element2> elements, ref List<PointGroup> groups)
	{
		foreach (KeyValuePair<int, Element2> entry in elements)
		{
			Element2 value = entry.Value;
			if (value is IndexedSection)
			{
				IndexedSection section = value as IndexedSection;
				if (section != null)
				{
					List<Element2> sections = section.Sections;
					if (sections.Count > 0)
					{
						PointGroup group = new PointGroup();
						foreach (Element2 element in sections)
						{
							if (element is CartesianPointData)
							{
								HomogeneousPoint point = new HomogeneousPoint((CartesianPointData)element);
								group.AddItem(point);
							}
						}
						group.SetName(section.Tag);
						groups.Add(group);
					}
				}
			}
		}
	}

	private void AddItem(HomogeneousPoint point)
	{
		this.items.Add(point);
	}

	internal int WriteSummary(StepExporter exporter)
	{
		int result = 0;
		if (this.items != null && this.items.Count > 0)
		{
			string line = string.Empty;
			List<int> ids = new List<int>();
			foreach (HomogeneousPoint point in this.items)
			{
				// The points must be written first because their returned ids are collected into
				// the reference list of the group entity.
				int id = CartesianPointData.Write(point.GetCoordinates(), exporter);
				ids.Add(id);
			}
			string references = string.Empty;
			StepValueHelper.AppendEntityReferences(ids, ref references);
			line = string.Empty;
			result = exporter.WriteEntity(StringResources.GetString(923144610), ref line);
			string reference = StringResources.GetString(923144583) + Convert.ToString(result);
			string entry = string.Format(StringResources.GetString(923144564), reference, references);
			line += entry;
			exporter.GetWriter().WriteLine(line);
		}
		return result;
	}
}
