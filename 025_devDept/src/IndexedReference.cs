/*
 * Parses and resolves a record that names one target record and a list of Binding records by
 * integer indices in its expression text. ClearDirty advances one state per call: Raw reads the
 * indices, Parsed looks them up in the records dictionary, and Resolved only marks the record
 * dirty. The constructor makes the first call.
 */
using System;
using System.Collections.Generic;

internal sealed class IndexedRecordReference : ParsedRecord
{
	private int targetIndex;

	private List<int> itemIndices;

	internal ParsedRecord Target;

	private List<Binding> bindings;

	internal IndexedRecordReference(int id, string kind, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool force) : base(id, kind, expression, records, ref position, force)
	{
		targetIndex = -1;
		itemIndices = null;
		ClearDirty(records, force);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool force)
	{
		IsDirty = false;
		string token, itemToken;
		string expression;
		int start, itemIndex;
		switch (Kind)
		{
			case ParseState.Raw:
				expression = Expression;
				token = string.Empty;
				TextScanner.yeq(ref expression, ref token);
				token = token.Trim();
				// Each token loses its first character before parsing, and a token that then fails
				// to parse becomes -1 rather than stopping the parse.
				token = token.Remove(0, 1);
				if (int.TryParse(token, out var result))
				{
					targetIndex = result;
				} else
				{
					targetIndex = -1;
				}

				start = expression.IndexOf(StringLookup.GetString(1159768709));
				var end = expression.IndexOf(StringLookup.GetString(1159768733));
				itemIndices = new List<int>();
				var items = expression.Substring(start + 1, end - start - 1);
				itemToken = string.Empty;
				while (items.Length > 0)
				{
					TextScanner.yeq(ref items, ref itemToken);
					itemToken = itemToken.Trim();
					itemToken = itemToken.Remove(0, 1);
					if (int.TryParse(itemToken, out result))
					{
						itemIndex = result;
					} else
					{
						itemIndex = -1;
					}

					itemIndices.Add(itemIndex);
				}

				IsDirty = false;
				Kind = ParseState.Parsed;
				break;
			case ParseState.Parsed:
				Target = FindByIndex(targetIndex, records);
				bindings = new List<Binding>();
				for (var i = 0; i < itemIndices.Count; i++)
				{
					var index = itemIndices[i];
					// A found record that is not a Binding adds null, so bindings can hold null
					// entries.
					var binding = FindByIndex(index, records) as Binding;
					bindings.Add(binding);
				}

				// The state moves to Resolved only when the target was found and the list is
				// non-empty; otherwise it stays Parsed, and a later call repeats the lookup.
				if (Target != null && bindings.Count > 0)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
				}

				break;
			case ParseState.Resolved:
				IsDirty = true;
				break;
		}
	}
}
