/*
 * An element that parses its text into an attribute id, a group id and an optional paired id, then
 * resolves those ids against the shared element dictionary. Reset acts as a state machine on Kind.
 * Unparsed text is parsed and moved to Parsed, a Parsed element looks up its referenced objects,
 * and a Resolved one is only marked visited. A second Reset after parsing is needed to link the
 * objects.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot.v2025;

internal sealed class TargetObject : Element2
{
	private int groupId;

	private int attributeId;

	private int pairedId;

	private ReferenceGroup group;

	private Attribute2 attribute;

	private PairedReference paired;

	private List<PairedReference> pairedList;

	internal TargetObject(int id, string type, string text, Dictionary<int, Element2> elements, ref int position, bool strict)
		: base(id, type, text, elements, ref position, strict)
	{
		// pairedId starts at -1 and stays there unless the parsed text holds a paired reference;
		// Reset still passes it to Find.
		pairedId = -1;
		SetPaired(null);
		Reset(elements, strict);
	}

	/// <summary>
	/// Counts non-overlapping matches by jumping past each hit; for example "aaaa" with "aa" gives
	/// 2, not 3.
	/// </summary>
	public static int CountOccurrences(string source, string value)
	{
		checked
		{
			int count = 0;
			if (source.Contains(value))
			{
				int startIndex = 0;
				int lastIndex = source.Length - 1;
				int position = startIndex;
				while (true)
				{
					int current = position;
					int limit = lastIndex;
					if (current > limit)
					{
						break;
					}
					string tail = source.Substring(position);
					int length = tail.Length;
					string anotherString = value;
					int length2 = anotherString.Length;
					if (length >= length2 && tail.Substring(0, length2).Equals(anotherString))
					{
						count++;
						position += value.Length - 1;
					}
					position++;
				}
				return count;
			}
			return 0;
		}
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool strict)
	{
		base.Visited = false;
		switch (base.Kind)
		{
		default:
			return;
		case ParseState2.Parsed:
		{
			// Attribute and group are replaced only when the lookup finds the matching type, but
			// paired is always overwritten, possibly with null.
			Attribute2 foundAttribute = Element2.Find(GetAttributeId(), elements) as Attribute2;
			if (foundAttribute != null)
			{
				attribute = foundAttribute;
			}
			ReferenceGroup foundGroup = Element2.Find(GetGroupId(), elements) as ReferenceGroup;
			if (foundGroup != null)
			{
				SetGroup(foundGroup);
			}
			SetPaired(Element2.Find(pairedId, elements) as PairedReference);
			return;
		}
		case ParseState2.Resolved:
			base.Visited = true;
			return;
		case ParseState2.Unparsed:
			break;
		}
		string source = base.Text;
		int markerIndex = source.IndexOf(StringResources.GetString(923163388));
		int closeIndex = source.IndexOf(StringResources.GetString(923144092));
		if (closeIndex < 0)
		{
			closeIndex = source.IndexOf(StringResources.GetString(923144037));
			if (closeIndex < 0)
			{
				closeIndex = source.IndexOf(StringResources.GetString(923163380));
			}
		}
		// The text between the first opening marker and the first closing marker found is the
		// argument list; its separator count selects the field layout.
		string asrRef = source.Substring(checked(markerIndex + 1), checked(closeIndex - (markerIndex + 1)));
		int separatorCount = CountOccurrences(asrRef, StringResources.GetString(923167762));
		string field = string.Empty;
		int result = -1;
		// With more than four separators, two quote-delimited fields are consumed before a comma
		// field. Otherwise two comma fields are skipped, each trimmed and stripped of its first
		// character.
		if (separatorCount > 4)
		{
			StepValueHelper.SplitAtQuote(ref asrRef, ref field);
			StepValueHelper.SplitAtQuote(ref asrRef, ref field);
			field = field.Trim();
			field = field.Remove(0, 1);
			StepValueHelper.SplitAtQuote(ref asrRef, ref field);
			StepValueHelper.SplitAtQuote(ref asrRef, ref field);
			field = field.Trim();
			field = field.Remove(0, 1);
			StepValueHelper.SplitTopLevelComma(ref asrRef, ref field);
		}
		else
		{
			StepValueHelper.SplitTopLevelComma(ref asrRef, ref field);
			field = field.Trim();
			field = field.Remove(0, 1);
			StepValueHelper.SplitTopLevelComma(ref asrRef, ref field);
			field = field.Trim();
			field = field.Remove(0, 1);
		}
		// The next two fields give the attribute id and the group id, each trimmed and stripped of
		// its leading character first. A failed parse stores 0, because int.TryParse resets
		// result.
		StepValueHelper.SplitTopLevelComma(ref asrRef, ref field);
		field = field.Trim();
		field = field.Remove(0, 1);
		int.TryParse(field, out result);
		SetAttributeId(result);
		StepValueHelper.SplitTopLevelComma(ref asrRef, ref field);
		field = field.Trim();
		field = field.Remove(0, 1);
		int.TryParse(field, out result);
		SetGroupId(result);
		// Parsing moves past the argument list to the next segment, which yields a paired id only
		// when it contains either of two markers.
		markerIndex = source.IndexOf(StringResources.GetString(923144092));
		if (markerIndex < 0)
		{
			markerIndex = source.IndexOf(StringResources.GetString(923163380));
		}
		source = source.Remove(0, checked(markerIndex + 1));
		source = source.Trim();
		int segmentEnd = source.IndexOf(StringResources.GetString(923163380));
		asrRef = source.Substring(0, checked(segmentEnd + 1));
		if (asrRef.Contains(StringResources.GetString(923144025)) || asrRef.Contains(StringResources.GetString(923143971)))
		{
			int innerOpen = asrRef.IndexOf(StringResources.GetString(923163388));
			int innerClose = asrRef.IndexOf(StringResources.GetString(923163380));
			asrRef = asrRef.Substring(checked(innerOpen + 1), checked(innerClose - (innerOpen + 1)));
			asrRef = asrRef.Trim();
			asrRef = asrRef.Remove(0, 1);
			int.TryParse(asrRef, out result);
			pairedId = result;
		}
		markerIndex = source.IndexOf(StringResources.GetString(923163380));
		source = source.Remove(0, checked(markerIndex + 1));
		source = source.Trim();
		source.Contains(StringResources.GetString(923170686));
		// Kind becomes Parsed, so the next Reset resolves the stored ids to objects.
		base.Visited = false;
		base.Kind = ParseState2.Parsed;
	}

	public int GetGroupId()
	{
		return groupId;
	}

	private void SetGroupId(int value)
	{
		groupId = value;
	}

	public int GetAttributeId()
	{
		return attributeId;
	}

	private void SetAttributeId(int value)
	{
		attributeId = value;
	}

	public ReferenceGroup GetGroup()
	{
		return group;
	}

	private void SetGroup(ReferenceGroup value)
	{
		group = value;
	}

	public PairedReference GetPaired()
	{
		return paired;
	}

	private void SetPaired(PairedReference value)
	{
		paired = value;
	}
}
