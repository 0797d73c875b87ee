/*
 * Parsed record that points to a ParsedNode by index. One ClearDirty call reads the index from the
 * record text, and a later call looks the node up and marks the record Resolved.
 */
using System.Collections.Generic;

internal sealed class ResourceReference : ParsedRecord
{
	private int targetIndex;

	internal ParsedNode owner;

	internal ResourceReference(int index, string line, string source, Dictionary<int, ParsedRecord> records, ref int cursor, bool resolveNow)
		: base(index, line, source, records, ref cursor, resolveNow)
	{
		targetIndex = -1;
		owner = null;
		ClearDirty(records, resolveNow);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolveNow)
	{
		IsDirty = false;
		switch (Kind)
		{
		case ParseState.Unparsed:
		{
			string text = Expression;
			string token = string.Empty;
			int parsedIndex = -1;
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			// Only the second token counts, minus its first character. When it fails to parse,
			// TryParse leaves 0 as the index, not -1.
			int.TryParse(token, out parsedIndex);
			targetIndex = parsedIndex;
			IsDirty = false;
			Kind = ParseState.Parsed;
			break;
		}
		case ParseState.Parsed:
			owner = FindByIndex(targetIndex, records) as ParsedNode;
			// Stays Parsed when no ParsedNode exists at that index, so a later call tries again.
			if (owner != null)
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
