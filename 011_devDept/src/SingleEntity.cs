/*
 * Links a first record and a second record named by two ids in its text: the first Reset parses
 * the ids, and later calls look them up in idMap. The entity resolves only when the first id names
 * a Body2 and the second a ReferenceGroup; once resolved, Reset only sets Visited.
 */
using System.Collections.Generic;

internal sealed class SingleEntity : Element2
{
	private int firstIndex;

	internal int SecondIndex;

	internal Body2 Body;

	internal ReferenceGroup Group;

	internal Attribute2 Material;

	internal SingleLink Anchor;

	internal ListReference Boundary;

	internal LinkedEntity Linked;

	internal FaceBodyItem Joint;

	internal ReferenceGroup2 Support;

	internal SingleEntity(int id, string ele, string rec, Dictionary<int, Element2> idMap, ref int maxid, bool het)
		: base(id, ele, rec, idMap, ref maxid, het)
	{
		firstIndex = -1;
		SecondIndex = -1;
		Body = null;
		Group = null;
		Boundary = null;
		Linked = null;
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
					string remaining = Text;
					string field = string.Empty;
					int result = -1;
					StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
					field = field.Trim();
					// Each field has its first character dropped before parsing, and a failed
					// parse leaves 0.
					field = field.Remove(0, 1);
					int.TryParse(field, out result);
					firstIndex = result;
					StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int.TryParse(field, out result);
					SecondIndex = result;
					Visited = false;
					Kind = ParseState2.Parsed;
					break;
				}
			case ParseState2.Parsed:
				{
					Body = Element2.Find(firstIndex, idMap) as Body2;
					// When the first id is not a Body2, a SingleLink found there is kept in
					// Anchor, but the entity cannot resolve on that alone.
					if (Body == null)
					{
						Element2 element = Element2.Find(firstIndex, idMap);
						if (element != null)
						{
							Anchor = element as SingleLink;
						}
					}
					// Only the cast that matches the found element's actual type comes back
					// non-null.
					Material = Element2.Find(SecondIndex, idMap) as Attribute2;
					Boundary = Element2.Find(SecondIndex, idMap) as ListReference;
					Group = Element2.Find(SecondIndex, idMap) as ReferenceGroup;
					Linked = Element2.Find(SecondIndex, idMap) as LinkedEntity;
					Joint = Element2.Find(SecondIndex, idMap) as FaceBodyItem;
					Support = Element2.Find(SecondIndex, idMap) as ReferenceGroup2;
					if (Group != null && Body != null)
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
