/*
 * Parses a delimited list of integer references out of the element text, then turns each reference
 * into objects through FindObject. ResolveState works in two steps: an Unparsed call fills indexes
 * and moves to Parsed, and a later Parsed call collects SignatureNode objects and RecordLoader
 * targets into items and GroupNode2 objects into groups. It moves to Resolved once either list is
 * non-empty. The constructor runs the first step. CopyItems and CopyTokens copy items and groups
 * into arrays, so they need a Parsed-state call to have run first, or those lists are still null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class ComponentListParser : Element2
{
	public ComponentListParser(int length, string startTag, string endTag, Hashtable ancestors, bool hide)
		: base(length, startTag, endTag, ancestors)
	{
		this.indexes = null;
		this.strictMode = hide;
		this.ResolveState();
	}

	public List<int> GetIndexes()
	{
		return this.indexes;
	}

	internal void CopyItems(out SignatureNode[] subs)
	{
		int count = this.items.Count;
		subs = new SignatureNode[count];
		for (int i = 0; i < count; i++)
		{
			SignatureNode node = this.items[i];
			subs[i] = node;
		}
	}

	internal void CopyTokens(out GroupNode2[] tokens)
	{
		int count = this.groups.Count;
		tokens = new GroupNode2[count];
		for (int i = 0; i < count; i++)
		{
			GroupNode2 group = this.groups[i];
			tokens[i] = group;
		}
	}

	internal override void ResolveState()
	{
		this.IsResolved = false;
		ParseState state = this.State;
		int num;
		if (state != ParseState.Unparsed)
		{
			if (state == ParseState.Parsed)
			{
				this.items = new List<SignatureNode>();
				this.groups = new List<GroupNode2>();
				// Each index is looked up up to three times, once per type test. An index that
				// matches none of the three types adds nothing. An index of -1, which comes from
				// an entry that did not parse, is still passed to FindObject.
				foreach (int num2 in this.indexes)
				{
					object obj = this.FindObject(num2, this.Context);
					SignatureNode node = obj as SignatureNode;
					bool flag = node != null;
					if (flag)
					{
						this.items.Add(node);
					}
					object obj2 = this.FindObject(num2, this.Context);
					RecordLoader loader = obj2 as RecordLoader;
					bool flag2 = loader != null;
					if (flag2)
					{
						loader.ResolveState();
						this.items.Add(loader.Target);
					}
					object obj3 = this.FindObject(num2, this.Context);
					GroupNode2 group = obj3 as GroupNode2;
					bool flag3 = group != null;
					if (flag3)
					{
						this.groups.Add(group);
					}
				}
				// If no index resolved to anything, State stays Parsed and IsResolved stays false.
				// The next call then rebuilds both lists and retries every lookup.
				bool flag4 = this.items.Count > 0 || this.groups.Count > 0;
				if (flag4)
				{
					this.IsResolved = true;
					this.State = ParseState.Resolved;
				}
			}
			else if (state == ParseState.Resolved)
			{
				this.IsResolved = true;
			}
		}
		else
		{
			string text = this.Text;
			int num3 = text.IndexOf(StringResolver.Lookup(966134208));
			int num4 = text.IndexOf(StringResolver.Lookup(966134232));
			this.indexes = new List<int>();
			// Takes the text strictly between the two delimiter positions found above. The closing
			// delimiter must follow the opening one for the substring length to be valid.
			string text2 = text.Substring(num3 + 1, num4 - num3 - 1);
			string text3 = string.Empty;
			int num5 = -1;
			while (text2.Length > 0)
			{
				// Each pass moves one top-level entry out of text2 into text3. The loop ends only
				// when text2 has been consumed to empty.
				ValueTextHelper.SplitTopLevelComma(ref text2, ref text3);
				text3 = text3.Trim();
				// The first character of the trimmed entry is dropped, and the rest is parsed as
				// an integer.
				text3 = text3.Remove(0, 1);
				bool flag5 = int.TryParse(text3, out num5);
				// An entry that does not parse is kept as -1 rather than skipped, so each position
				// in indexes still matches its entry's position in the list.
				if (flag5)
				{
					num = num5;
				}
				else
				{
					num = -1;
				}
				this.indexes.Add(num);
			}
			this.IsResolved = false;
			this.State = ParseState.Parsed;
		}
	}

	private List<int> indexes;

	private List<SignatureNode> items;

	private List<GroupNode2> groups;

	internal bool strictMode = false;
}
