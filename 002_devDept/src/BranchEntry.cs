/*
 * Parses a text body in stages and links the result to other nodes: each Resolve call moves Kind
 * one step, from Unparsed (reading child ids, a fallback id and a reversed flag out of Body) to
 * Parsed, then to Resolved once those ids are found in Registry. IsActive is true only in the
 * Resolved stage.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed class BranchEntry : CachedNode
{
	internal CachedNode Fallback;
	/// <summary>
	/// Ids read from Body in order; -1 marks an entry that did not parse as an integer.
	/// </summary>
	private List<int> childIds;
	private int fallbackId;
	private bool reversed;
	internal List<CachedNode> Children;

	/// <summary>
	/// Coordinates starts as three -1 entries, and the single Resolve call advances one stage only.
	/// </summary>
	internal BranchEntry(int id, string name, string body, Hashtable registry) : base(id, name, body, registry)
	{
		childIds= null;
		fallbackId= -1;
		reversed= false;
		Coordinates= new double[3];
		Coordinates[0]= -1;
		Coordinates[1]= -1;
		Coordinates[2]= -1;
		Resolve();
	}

	public bool IsReversed()
	{
		return reversed;
	}

	internal override void Resolve()
	{
		IsActive= false;
		string field, text;
		int value;
		switch (Kind)
		{
			default:
				return;
			case ParseState2.Unparsed:
				text= Body;
				// The child list is the text strictly between the first open and the first close
				// delimiter, so the open delimiter must come before the close one.
				var open= text.IndexOf(StringTable.Get(-908939393));
				var close= text.IndexOf(StringTable.Get(-908939401));
				childIds= new List<int>();
				string list= text.Substring(open + 1, close - open - 1);
				field= string.Empty;
				value= -1;
				while (list.Length > 0)
				{
					ArgumentText.SplitFirstField(ref list, ref field);
					field= field.Trim();
					// The first character of each trimmed field is dropped before parsing; for
					// example "x12" yields 12.
					field= field.Remove(0, 1);
					int childId;
					if (int.TryParse(field, out value))
						childId= value;
					else
						childId= -1;
					childIds.Add(childId);
				}
				text= text.Remove(0, close + 1);
				// Text up to the separator is discarded; the next field gives the fallback id by
				// the same drop-first-character rule, and the one after sets reversed only on an
				// exact match.
				int separator= text.IndexOf(StringTable.Get(-908930337));
				text= text.Remove(0, separator + 1);
				text= text.Trim();
				ArgumentText.SplitFirstField(ref text, ref field);
				field= field.Trim();
				field= field.Remove(0, 1);
				if (int.TryParse(field, out value))
					fallbackId= value;
				else
					fallbackId= -1;
				ArgumentText.SplitFirstField(ref text, ref field);
				field= field.Trim();
				if (field == StringTable.Get(-908953456))
					reversed= true;
				else
					reversed= false;
				IsActive= false;
				Kind= ParseState2.Parsed;
				return;
			case ParseState2.Parsed:
				Children= new List<CachedNode>();
				for (int index= 0; index < childIds.Count; index++)
				{
					value= childIds[index];
					CachedNode child= FindById(value, Registry);
					Children.Add(child);
				}
				Fallback= FindById(fallbackId, Registry);
				// Without a child or a found fallback the node stays Parsed and inactive, so each
				// later call rebuilds Children and retries.
				if (Children.Count > 0 && Fallback != null)
				{
					IsActive= true;
					Kind= ParseState2.Resolved;
					return;
				}
				break;
			case ParseState2.Resolved:
				IsActive= true;
				break;
		}
	}
}
