/*
 * Parses and resolves a record whose expression holds three tokens, keeping an index from the
 * second token and a name from the third. ClearDirty moves the record from Raw to Parsed, then
 * from Parsed to Resolved once a name exists. In the Resolved state it only marks the record
 * dirty.
 */
using System;
using System.Collections.Generic;

internal sealed class NamedReference : ParsedRecord
{
	private int index;

	private string name;

	internal NamedReference(int id, string kind, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool force) : base(id, kind, expression, records, ref position, force)
	{
		index = -1;
		name = null;
		ClearDirty(records, force);
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool force)
	{
		IsDirty = false;
		switch (Kind)
		{
			case ParseState.Raw:
			{
				var expression = Expression;
				var token = string.Empty;
				var result = -1;
				TextScanner.yeq(ref expression,
					ref token);
				token = token.Trim();
				// Each token loses its first character before use, the same way IndexedRecordReference
				// reads its tokens.
				token = token.Remove(0,
					1);
				TextScanner.yeq(ref expression,
					ref token);
				token = token.Trim();
				token = token.Remove(0,
					1);
				// int.TryParse sets result to 0 on failure, so a non-numeric second token gives an
				// index of 0, not the -1 set earlier.
				int.TryParse(token,
					out result);
				index = result;
				TextScanner.yeq(ref expression,
					ref token);
				token = token.Trim();
				token = token.Remove(0,
					1);
				name = token;
				IsDirty = false;
				Kind = ParseState.Parsed;
				break;
			}
			case ParseState.Parsed:
			{
				if (name != null)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
				}

				break;
			}
			case ParseState.Resolved:
				IsDirty = true;
				break;
		}
	}
}
