/*
 * Parses a list of entity references in two passes driven by Kind. The first Reset splits the text
 * between two resource-string positions at top-level commas into integer ids, with -1 for any
 * entry that does not parse. A later Reset, once the dictionary is filled, resolves each id:
 * curves and region items go to entries and ReferenceNode items go to links. Visited becomes true
 * only after resolution finds at least one item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using devDept.Geometry;

internal sealed class ReferenceList2 : Element2
{
	private List<int> entityIndex;
	internal List<CompositeStepEntity> entries;
	internal List<ReferenceNode> links;

	internal bool isLinked;

	/// <summary>
	/// Runs the first Reset pass immediately, so the ids exist right after construction.
	/// </summary>
	public ReferenceList2(int groupCode, string previous, string current, Dictionary<int, Element2> dictionary, bool nonStitchedPolyline, ref int count, bool dxfVersion2010OrMore)
		: base(groupCode, previous, current, dictionary, ref count, dxfVersion2010OrMore)
	{
		entityIndex = null;
		this.isLinked = nonStitchedPolyline;
		Reset(dictionary, dxfVersion2010OrMore);
	}

	public List<int> GetIds()
	{
		return entityIndex;
	}

	/// <summary>
	/// The arrays are new, but they hold the same element references as the lists.
	/// </summary>
	internal void GetEntries(out CompositeStepEntity[] outCurves)
	{
		int n = entries.Count;
		outCurves = new CompositeStepEntity[n];

		for (int i = 0; i < n; i++)
		{
			CompositeStepEntity curve = entries[i];
			outCurves[i] = curve;
		}
	}

	internal void GetLinks(out ReferenceNode[] outRegions)
	{
		int n = links.Count;
		outRegions = new ReferenceNode[n];

		for (int i = 0; i < n; i++)
		{
			ReferenceNode region = links[i];
			outRegions[i] = region;
		}
	}

	internal override void Reset(Dictionary<int, Element2> dictionary, bool dxfVersion2010OrMore)
	{
		Visited = false;
		string culpa;
		string Attributess;

		switch (Kind)
		{
			case ParseState2.Unparsed:
				Attributess = Text;
				int begBound = Attributess.IndexOf(StringResources.GetString(923163388));
				int endBound = Attributess.IndexOf(StringResources.GetString(923163380));
				entityIndex = new List<int>();

				// Takes the text strictly between the two positions. Example: begBound 3 and
				// endBound 8 give the four characters at indexes 4 to 7.
				string app = Attributess.Substring(begBound + 1, endBound - begBound - 1);
				culpa = string.Empty;

				int temp = -1;
				while (app.Length > 0)
				{
					int id;
					StepValueHelper.SplitTopLevelComma(ref app, ref culpa);
					culpa = culpa.Trim();  // removes blank spaces
					// The first character of each trimmed item is dropped before parsing. Because
					// failures still add -1, the ids stay aligned with their source positions.
					culpa = culpa.Remove(0, 1);

					if (int.TryParse(culpa, out temp))
					{
						id = temp;
					}
					else
					{
						id = -1;
					}

					entityIndex.Add(id);
				}

				Visited = false;  // deferred processing in second phase

				// Advances Kind by one enum step, so the next Reset takes a different branch.
				Kind++;
				break;
			case ParseState2.Parsed:
				// curve
				entries = new List<CompositeStepEntity>();

				links = new List<ReferenceNode>();

				foreach (int index in entityIndex)
				{
					CompositeStepEntity curve = Find(index, dictionary) as CompositeStepEntity;

					if (curve != null)
					{
						entries.Add(curve);
					}

					// The same index is looked up again for each type. A region is reset before
					// its linkedItem is read.
					StepRegionEntry region = Find(index, dictionary) as StepRegionEntry;
					if (region != null)
					{
						region.Reset(dictionary, dxfVersion2010OrMore);
						entries.Add(region.linkedItem);
					}

					ReferenceNode hatch = Find(index, dictionary) as ReferenceNode;
					if (hatch != null)
					{
						links.Add(hatch);
					}
				}

				// When nothing resolves, Kind and Visited stay as they are, so a later Reset tries
				// resolution again.
				if (entries.Count > 0 || links.Count > 0)
				{
					Visited = true;
					Kind = ParseState2.Resolved;
				}
				break;
			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}
}
