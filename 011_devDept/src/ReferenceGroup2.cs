/*
 * Parses and resolves a group record in stages through Reset, driven by Kind: unparsed text
 * becomes a list of member indices and one reference index, and a later call with the element
 * dictionary turns them into element references. The constructor clears the fields and calls Reset
 * once, so further Reset calls are needed to reach Resolved.
 */
using System.Collections.Generic;

internal sealed class ReferenceGroup2 : Element2
{
	internal List<int> Indices;

	internal int ReferenceIndex;

	internal List<Element2> Members;

	internal Element2 ReferenceTarget;

	internal IndexedSection JointLink;

	internal ChildNodeGroup ClampLink;

	internal ReferenceGroup2(int id, string name, string text, Dictionary<int, Element2> elements, ref int position, bool resolve)
		: base(id, name, text, elements, ref position, resolve)
	{
		this.Indices = null;
		this.ReferenceIndex = -1;
		this.Members = null;
		this.ReferenceTarget = null;
		this.Reset(elements, resolve);
	}

	internal override void Reset(Dictionary<int, Element2> elements, bool resolve)
	{
		this.Visited = false;
		switch (this.Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
				{
					string text = this.Text;
					int open = text.IndexOf(StringResources.GetString(923163388));
					int close = text.IndexOf(StringResources.GetString(923163380));
					this.Indices = new List<int>();
					// Takes the text between the first opening and first closing delimiters found
					// above as the member list.
					string list = text.Substring(open + 1, close - open - 1);
					string item = string.Empty;
					int index = -1;
					while (list.Length > 0)
					{
						StepValueHelper.SplitTopLevelComma(ref list, ref item);
						item = item.Trim();
						// Drops the first character of each item before parsing; an item that
						// fails to parse adds 0, because TryParse sets its output to 0 on failure.
						item = item.Remove(0, 1);
						int.TryParse(item, out index);
						this.Indices.Add(index);
					}
					// Skips past the closing delimiter and then past the next separator, so the
					// next top-level item is read as the reference index.
					text = text.Remove(0, close + 1);
					int separator = text.IndexOf(StringResources.GetString(923167762));
					text = text.Remove(0, separator + 1);
					text = text.Trim();
					StepValueHelper.SplitTopLevelComma(ref text, ref item);
					item = item.Trim();
					item = item.Remove(0, 1);
					int.TryParse(item, out this.ReferenceIndex);
					this.Visited = false;
					// This call only parses; member lookup happens on the next Reset.
					this.Kind = ParseState2.Parsed;
					return;
				}
			case ParseState2.Parsed:
				this.Members = new List<Element2>();
				for (int i = 0; i < this.Indices.Count; i++)
				{
					int index = this.Indices[i];
					Element2 member = Element2.Find(index, elements);
					this.Members.Add(member);
					// If several members are of these types, the last one found is kept.
					if (member is ChildNodeGroup)
					{
						this.ClampLink = member as ChildNodeGroup;
					}
					else if (member is IndexedSection)
					{
						this.JointLink = member as IndexedSection;
					}
				}
				this.ReferenceTarget = Element2.Find(this.ReferenceIndex, elements);
				// Without at least one member and a found reference the state stays Parsed, so a
				// later Reset repeats the lookup and rebuilds Members.
				if (this.Members.Count > 0 && this.ReferenceTarget != null)
				{
					this.Visited = true;
					this.Kind = ParseState2.Resolved;
					return;
				}
				break;
			case ParseState2.Resolved:
				this.Visited = true;
				break;
		}
	}
}
