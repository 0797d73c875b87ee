/*
 * Parses a text record into a reference index, a list of component indices and a trailing flag,
 * then resolves the indices against Registry in a later Resolve call. Each Resolve advances Kind
 * one step: from Unparsed to Parsed, and from Parsed to Resolved once the reference is found and
 * at least one component index is present. Coordinates and a label are stored separately through
 * SetValues and read back with GetValues.
 */
using System;
using System.Collections.Generic;

/// <exclude/>
internal sealed class LabeledPoint : CachedNode
{
	List<int> childIndices;
	int referenceIndex = -1;
	internal CachedNode Reference;
	bool flagged = false;
	internal List<Component> Components;

	internal string Label = string.Empty;

	internal double[] Coordinates2;

	internal bool HasValues = false;



	internal LabeledPoint(int num, String originalText, String typ, System.Collections.Hashtable objs) : base(num, originalText, typ, objs)
	{
		childIndices = null;
		Components = null;
		Reference = null;
		referenceIndex = -1;
		flagged = false;
		// The coordinates stay -1 each, and HasValues stays false, until SetValues is called.
		Coordinates2 = new double[3] { -1, -1, -1 };
		Resolve();
	}

	public bool IsFlagged()
	{
		return flagged;
	}

	internal override void Resolve()
	{
		IsActive = false;
		String value, ending;
		int i, pnc, ea1;
		switch(Kind)
		{
			case ParseState2.Unparsed:
				{
					value = Body;
					ending = string.Empty;
					int red = -1;

					ArgumentText.SplitFirstField(ref value, ref ending);
					ending = ending.Trim();
					ending = ending.Remove(0, 1);
					if (Int32.TryParse(ending, out red))
						referenceIndex = red;
					else
						referenceIndex = -1;

					pnc = value.IndexOf(StringTable.plg(-908939393));
					ea1 = value.IndexOf(StringTable.plg(-908939401));
					childIndices = new List<int>();

					String subList = value.Substring(pnc + 1, (ea1 - pnc - 1));
					int red_ = -1;

					while (subList.Length > 0)
					{
						ArgumentText.SplitFirstField(ref subList, ref ending);
						ending = ending.Trim();
						ending = ending.Remove(0, 1);

						int  red__ = Int32.TryParse(ending, out red_) ? red_ : -1;

						childIndices.Add(red__);
					}

					// After removing the closing delimiter and the next character, the trimmed
					// remainder decides flagged by exact comparison with a table string.
					value = value.Remove(0, ea1 + 1); // remove ')'
					value = value.Remove(0, 1); // remove ','
					value = value.Trim();

					if (value == StringTable.plg(-908953456))
					{
						flagged = true;
					}
					else
					{
						flagged = false;
					}

					IsActive = false;
					Kind = ParseState2.Parsed;
				}
				break;

			case ParseState2.Parsed:
				{
					Components = new List<Component>();
					for (i = 0; i < childIndices.Count; i++)
					{
						int red = childIndices[i];
						// The as cast puts null in Components for any id that is missing or not a
						// Component, so the list keeps one entry per index.
						Component prs = FindById(red, Registry) as Component;
						Components.Add(prs);
					}
					Reference = FindById(referenceIndex, Registry);
					if (childIndices.Count > 0 && Reference != null)
					{
						IsActive = true;
						Kind = ParseState2.Resolved;
					}
					break;
				}

			case ParseState2.Resolved:
				IsActive = true;
				break;
		}
	}

	/// <summary>
	/// val must hold at least three numbers, and only the first three are copied; GetValues
	/// likewise needs a caller array of three or more.
	/// </summary>
	internal void SetValues(double[] val, string name)
	{
		HasValues = true;
		Coordinates2[0] = val[0]; Coordinates2[1] = val[1]; Coordinates2[2] = val[2];
		Label = name;
	}

	public void GetValues(ref double[] val, ref string name)
	{
		val[0] = Coordinates2[0]; val[1] = Coordinates2[1]; val[2] = Coordinates2[2];
		name = Label;
	}
}
