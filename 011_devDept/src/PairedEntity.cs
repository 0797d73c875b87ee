/*
 * Links two records named by ids in its text: the first Reset reads the ids, and later calls
 * resolve them through idMap. The first id is expected to name a ReferenceGroup; if it does not,
 * the two ids are swapped, so the pair may appear in either order. The entity resolves once the
 * face and at least one of a region, curve or surface are found.
 */
using System.Collections.Generic;

internal sealed class PairedEntity : Element2
{
	internal int FirstIndex;

	private int secondIndex;

	internal Attribute2 Region;

	internal Constraint2 Curve;

	internal ReferenceGroup Face;

	internal CurveGroup Surface;

	internal ListReference Loop;

	internal ReferenceGroup2 Solid;

	internal FaceBodyItem Shell;

	internal LinkedEntity Wire;

	internal PairedEntity(int id, string ele, string rec, Dictionary<int, Element2> idMap, ref int maxid, bool het)
		: base(id, ele, rec, idMap, ref maxid, het)
	{
		FirstIndex = -1;
		secondIndex = -1;
		Face = null;
		Region = null;
		Curve = null;
		Surface = null;
		Shell = null;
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
					// The first field is read and discarded. The next two fields each have their
					// first character dropped and give the two ids, and a field that fails to
					// parse yields 0.
					StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int.TryParse(field, out result);
					FirstIndex = result;
					StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
					field = field.Trim();
					field = field.Remove(0, 1);
					int.TryParse(field, out result);
					secondIndex = result;
					Visited = false;
					Kind = ParseState2.Parsed;
					break;
				}
			case ParseState2.Parsed:
				{
					Face = Element2.Find(FirstIndex, idMap) as ReferenceGroup;
					if (Face == null)
					{
						int swap = secondIndex;
						secondIndex = FirstIndex;
						FirstIndex = swap;
					}
					Region = Element2.Find(secondIndex, idMap) as Attribute2;
					// The second id is cast to each candidate type, and only the cast that matches
					// the found element's actual type is non-null.
					Curve = Element2.Find(secondIndex, idMap) as Constraint2;
					Surface = Element2.Find(secondIndex, idMap) as CurveGroup;
					Loop = Element2.Find(secondIndex, idMap) as ListReference;
					Solid = Element2.Find(secondIndex, idMap) as ReferenceGroup2;
					Shell = Element2.Find(secondIndex, idMap) as FaceBodyItem;
					Wire = Element2.Find(secondIndex, idMap) as LinkedEntity;
					// Looked up again because the swap above may have changed FirstIndex.
					Face = Element2.Find(FirstIndex, idMap) as ReferenceGroup;
					if (Face != null && (Region != null || Surface != null || Curve != null))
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
