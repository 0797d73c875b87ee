/*
 * Reads two integer indexes out of Expression and later turns them into two Appearance references.
 * Each ClearDirty call advances Kind one step, from Unparsed to Parsed to Resolved. The
 * constructor resets both indexes to -1 and both targets to null, then runs one step on the Kind
 * that the base constructor left.
 */
using System.Collections.Generic;

/// <summary>
/// Parsed record that refers to two appearances by their index.
/// </summary>
internal sealed class CachedPageLoader : ParsedRecord
{
	private int firstIndex;
	private int secondIndex;
	internal Appearance FirstTarget;
	internal Appearance SecondTarget;

	internal CachedPageLoader(int index, string kind, string expression, Dictionary<int, ParsedRecord> records, ref int counter, bool resolve)
		: base(index, kind, expression, records, ref counter, resolve)
	{
		firstIndex = -1;
		secondIndex = -1;
		FirstTarget = null;
		SecondTarget = null;
		ClearDirty(records, resolve);
	}

	/// <summary>
	/// Counts how often the value occurs in the text where it is followed by the expected marker.
	/// </summary>
	public static int CountOccurrences(string text, string value)
	{
		int count = 0;
		if (text.Contains(value))
		{
			for (int i = 0; i < text.Length; i++)
			{
				string rest = text.Substring(i);
				// A match needs value at position i and a fixed marker at the front of the text
				// from i, once leading commas and spaces are trimmed; i then skips past the match,
				// so matches never overlap.
				if (rest.Length >= value.Length && text.Substring(i, value.Length).Equals(value) && rest.TrimStart(new char[] { ',', ' ' }).StartsWith(StringLookup.GetString(1159780328)))
				{
					count++;
					i += value.Length - 1;
				}
			}
		}
		return count;
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool resolve)
	{
		IsDirty = false;
		switch (Kind)
		{
			case ParseState.Unparsed:
			{
				string text = Expression;
				int occurrences = CountOccurrences(text, StringLookup.GetString(1159775992));
				string token = string.Empty;
				int value = -1;
				// More than three occurrences mean two pairs of sections are read, and the last
				// token, less its first character, becomes the text that holds the two fields;
				// otherwise only a header is read.
				if (occurrences > 3)
				{
					TextScanner.ReadSection(ref text, ref token);
					TextScanner.ReadSection(ref text, ref token);
					token = token.Trim();
					token = token.Remove(0, 1);
					TextScanner.ReadSection(ref text, ref token);
					TextScanner.ReadSection(ref text, ref token);
					token = token.Trim();
					token = token.Remove(0, 1);
					text = token;
				}
				else
				{
					TextScanner.ReadHeader(ref text, ref token);
				}
				TextScanner.ReadField(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				// If int.TryParse fails, value becomes 0, not -1, and that 0 is stored as the
				// index.
				int.TryParse(token, out value);
				firstIndex = value;
				TextScanner.ReadField(ref text, ref token);
				token = token.Trim();
				token = token.Remove(0, 1);
				int.TryParse(token, out value);
				secondIndex = value;
				IsDirty = false;
				Kind = ParseState.Parsed;
				return;
			}
			case ParseState.Parsed:
				FirstTarget = FindByIndex(firstIndex, records) as Appearance;
				SecondTarget = FindByIndex(secondIndex, records) as Appearance;
				// Only when both lookups yield an Appearance does the record move to Resolved;
				// otherwise it stays Parsed and a later call retries the lookup.
				if (FirstTarget != null && SecondTarget != null)
				{
					IsDirty = true;
					Kind = ParseState.Resolved;
					return;
				}
				break;
			case ParseState.Resolved:
				IsDirty = true;
				break;
			default:
				return;
		}
	}
}
