/*
 * Record node whose ClearDirty advances one state per call. From Unparsed it parses a delimited
 * list of integer indices. From Parsed it resolves those indices through FindByIndex into a list
 * of records. From Resolved it only marks itself dirty. GetBuses then returns the resolved records
 * typed as Cell.
 */
using System;
using System.Collections.Generic;

internal sealed class BusListNode : ParsedRecord
{
	public BusListNode(int index, string name, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(index, name, expression, records, ref position, flag)
	{
		this.indices = null;
		// The constructor runs one step, so a freshly parsed node leaves construction in the
		// Parsed state with its indices read.
		this.ClearDirty(records, flag);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		this.IsDirty = false;
		switch (this.Kind)
		{
		case ParseState.Unparsed:
		{
			string expression = this.Expression;
			int open = expression.IndexOf(StringLookup.GetString(1159768709));
			int close = expression.IndexOf(StringLookup.GetString(1159768733));
			this.indices = new List<int>();
			// Only the text strictly between the first opening and first closing delimiter is
			// tokenized.
			string input = expression.Substring(open + 1, close - open - 1);
			string token = string.Empty;
			int parsed = -1;
			while (input.Length > 0)
			{
				TextScanner.NextToken(ref input, ref token);
				token = token.Trim();
				// Each token loses its first character before parsing, so a token like "x12"
				// yields 12. A token that does not parse is stored as -1.
				token = token.Remove(0, 1);
				int value;
				if (int.TryParse(token, out parsed))
				{
					value = parsed;
				}
				else
				{
					value = -1;
				}
				this.indices.Add(value);
			}
			this.IsDirty = false;
			this.Kind = ParseState.Parsed;
			return;
		}
		case ParseState.Parsed:
			this.records = new List<ParsedRecord>();
			for (int i = 0; i < this.indices.Count; i++)
			{
				int recordIndex = this.indices[i];
				ParsedRecord record = this.FindByIndex(recordIndex, records);
				this.records.Add(record);
			}
			// An empty index list leaves the node in Parsed and not dirty.
			if (this.records.Count > 0)
			{
				this.IsDirty = true;
				this.Kind = ParseState.Resolved;
				return;
			}
			return;
		case ParseState.Resolved:
			this.IsDirty = true;
			break;
		default:
			return;
		}
	}

	/// <summary>
	/// Relies on the Parsed step having filled `records`. A record that is not a Cell appears as
	/// null in the array.
	/// </summary>
	internal void GetBuses(out Cell[] buses)
	{
		int count = this.records.Count;
		buses = new Cell[count];
		for (int i = 0; i < count; i++)
		{
			Cell cell = this.records[i] as Cell;
			buses[i] = cell;
		}
	}

	private List<int> indices;

	private List<ParsedRecord> records;
}
