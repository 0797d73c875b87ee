/*
 * Resolves a reference entry in stages driven by ParseState. The first ResolveState call parses
 * the raw text into child indices and a target index, and the next looks each index up in the
 * shared entries table. The entry reaches Resolved only when it has children and an Owner is set.
 * It also stores a three-value placement and a label.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ReferenceEntry : Element2
{
	internal List<int> ChildIndices;

	internal int TargetIndex;

	internal List<Element2> Children;

	internal Element2 Owner;

	internal EntityGroup ChildGroup;

	internal CoordinateFrame Anchor;

	internal Element2 Target;

	internal double[] placement;

	internal bool IsPlaced;

	internal string Label = string.Empty;

	internal ReferenceEntry(int id, string content, string name, Hashtable entries) : base(id, content, name, entries)
	{
		this.ChildIndices = null;
		this.TargetIndex = -1;
		this.Children = null;
		this.Owner = null;
		this.ResolveState();
	}

	internal override void ResolveState()
	{
		this.lpw = false;
		switch (this.lpr)
		{
			case ParseState.Initial:
				{
					string text = this.lpv;
					// The child list is the text between the first matches of two delimiter
					// strings; each token loses its first character before parsing, and a token
					// that fails to parse adds 0, since TryParse writes 0 on failure.
					int open = text.IndexOf(StringResolver.Lookup(966134208));
					int close = text.IndexOf(StringResolver.Lookup(966134232));
					this.ChildIndices = new List<int>();
					string list = text.Substring(open + 1, close - open - 1);
					string token = string.Empty;
					while (list.Length > 0)
					{
						ValueTextHelper.SplitTopLevelComma(ref list, ref token);
						token = token.Trim(); // remove trim start & end
						token = token.Remove(0, 1);
						int index = -1;
						int.TryParse(token, out index);
						this.ChildIndices.Add(index);
					}
					// After the list, the text up to and including a separator is dropped, and the
					// first top-level token, minus its first character, gives TargetIndex.
					text = text.Remove(0, close + 1);
					int separator = text.IndexOf(StringResolver.Lookup(966162395));
					text = text.Remove(0, separator + 1);
					text = text.Trim(); // remove trim start & end
					ValueTextHelper.SplitTopLevelComma(ref text, ref token);
					token = token.Trim(); // remove trim start & end
					token = token.Remove(0, 1);
					int.TryParse(token, out this.TargetIndex);
					this.lpw = false;
					this.lpr = ParseState.Parsed;
					return;
				}
			case ParseState.Parsed:
				{
					this.Children = new List<Element2>();
					for (int i = 0; i < this.ChildIndices.Count; i++)
					{
						int childIndex = this.ChildIndices[i];
						Element2 item = lqf(childIndex, this.lpx);
						this.Children.Add(item);
						// If several children are groups, the last one is kept.
						if (item is EntityGroup)
						{
							this.ChildGroup = item as EntityGroup;
						}
					}
					this.Target = lqf(this.TargetIndex, this.lpx);
					// Without an Owner or any children the state stays Parsed, so each later call
					// rebuilds Children.
					if (this.Children.Count > 0 && this.Owner != null)
					{
						this.lpw = true;
						this.lpr = ParseState.Resolved;
					}
					return;
				}
			case ParseState.Resolved:
				{
					this.lpw = true;
					return;
				}
			default:
				{
					return;
				}
		}
	}

	internal void SetPlacement(double[] values, string label)
	{
		this.IsPlaced = true;
		// placement must already hold at least three slots, because the constructor does not
		// allocate it.
		this.placement[0] = values[0];
		this.placement[1] = values[1];
		this.placement[2] = values[2];
		this.Label = label;
	}

	public void GetPlacement(ref double[] values, ref string label)
	{
		values[0] = this.placement[0];
		values[1] = this.placement[1];
		values[2] = this.placement[2];
		label = this.Label;
	}
}
