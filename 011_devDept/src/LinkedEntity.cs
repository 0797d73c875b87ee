/*
 * Parses its record text in stages driven by Reset. From Unparsed it reads a delimited list of
 * child ids and an owner id; from Parsed it looks those ids up in idMap and reaches Resolved only
 * when every lookup succeeds. A Parsed entity is retried on each Reset, and once it is Resolved,
 * Reset only sets Visited.
 */
using System.Collections.Generic;

internal sealed class LinkedEntity : Element2
{
	internal List<int> NodeIndices;

	internal int OwnerId;

	internal List<Element2> Children;

	internal Element2 Owner;

	internal TargetReference Primary;

	internal ReportTable Secondary;

	internal GroupEntity Tertiary;

	internal List<TargetReference> Primaries;

	internal List<ReportTable> Secondaries;

	internal LinkedEntity(int id, string ele, string rec, Dictionary<int, Element2> idMap, ref int maxid, bool het)
		: base(id, ele, rec, idMap, ref maxid, het)
	{
		NodeIndices = null;
		OwnerId = -1;
		Children = null;
		Owner = null;
		Reset(idMap, het);
	}

	internal override void Reset(Dictionary<int, Element2> idMap, bool flag)
	{
		Visited = false;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
				{
					string recordText = Text;
					int open = recordText.IndexOf(StringResources.GetString(923163388));
					int close = recordText.IndexOf(StringResources.GetString(923163380));
					NodeIndices = new List<int>();
					// Takes the text between the first opening and the first closing delimiter.
					// Each comma-separated entry then has its first character dropped before
					// parsing, and an entry that fails to parse is still added as 0.
					string idList = recordText.Substring(open + 1, close - open - 1);
					string idText = string.Empty;
					int childId = -1;
					while (idList.Length > 0)
					{
						StepValueHelper.SplitTopLevelComma(ref idList, ref idText);
						idText = idText.Trim();
						idText = idText.Remove(0, 1);
						int.TryParse(idText, out childId);
						NodeIndices.Add(childId);
					}
					// Drops everything through the closing delimiter and then through the next
					// separator, so the first top-level field that remains is the owner id.
					recordText = recordText.Remove(0, close + 1);
					int separator = recordText.IndexOf(StringResources.GetString(923167762));
					recordText = recordText.Remove(0, separator + 1);
					recordText = recordText.Trim();
					StepValueHelper.SplitTopLevelComma(ref recordText, ref idText);
					idText = idText.Trim();
					idText = idText.Remove(0, 1);
					int.TryParse(idText, out OwnerId);
					Visited = false;
					Kind = ParseState2.Parsed;
					break;
				}
			case ParseState2.Parsed:
				{
					Children = new List<Element2>();
					Primaries = new List<TargetReference>();
					Secondaries = new List<ReportTable>();
					// Children keeps every lookup in list order, nulls included; Primary,
					// Secondary and Tertiary end up holding the last child of their type.
					for (int i = 0; i < NodeIndices.Count; i++)
					{
						int id = NodeIndices[i];
						Element2 element = Element2.Find(id, idMap);
						Children.Add(element);
						if (element is TargetReference)
						{
							Primary = element as TargetReference;
							Primaries.Add(Primary);
						}
						else if (element is GroupEntity)
						{
							Tertiary = element as GroupEntity;
						}
						else if (element is ReportTable)
						{
							Secondary = element as ReportTable;
							Secondaries.Add(Secondary);
						}
					}
					Owner = Element2.Find(OwnerId, idMap);
					// Resolves only when there is at least one child, no child id was missing from
					// idMap, and the owner was found; otherwise Kind stays Parsed.
					if (Children.Count > 0 && !Children.Contains(null) && Owner != null)
					{
						Visited = true;
						Kind = ParseState2.Resolved;
					}
					break;
				}
			case ParseState2.Resolved:
				Visited = true;
				break;
		}
	}
}
