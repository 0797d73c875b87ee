/*
 * Record node whose constructor parses three tokens from its expression and keeps the third as a
 * reference index. The class also provides a static counter of non-overlapping substring matches.
 */
using System;
using System.Collections.Generic;

internal sealed class CountingNode : ParsedRecord
{
	internal CountingNode(int index, string name, string expression, Dictionary<int, ParsedRecord> records, ref int position, bool flag) : base(index, name, expression, records, ref position, flag)
	{
		this.referenceIndex = -1;
		this.ClearDirty(records, flag);
	}

	/// <summary>
	/// Counts non-overlapping matches by skipping past each hit. For example, "aaaa" with "aa"
	/// gives 2, not 3.
	/// </summary>
	public static int CountOccurrences(string text, string pattern)
	{
		int count = 0;
		if (text.Contains(pattern))
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (text.Substring(i).Length >= pattern.Length && text.Substring(i, pattern.Length).Equals(pattern))
				{
					count++;
					i += pattern.Length - 1;
				}
			}
		}
		return count;
	}

	internal override void ClearDirty(Dictionary<int, ParsedRecord> records, bool flag)
	{
		this.IsDirty = false;
		switch (this.Kind)
		{
		case ParseState.Unparsed:
		{
			string text = this.Expression;
			string token = string.Empty;
			int value = -1;
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			TextScanner.NextToken(ref text, ref token);
			token = token.Trim();
			token = token.Remove(0, 1);
			// Only the third token is kept. If it does not parse, int.TryParse sets the value to
			// 0, not -1.
			int.TryParse(token, out value);
			this.referenceIndex = value;
			this.IsDirty = false;
			this.Kind = ParseState.Parsed;
			return;
		}
		// A Parsed node has nothing further to resolve, so repeated calls leave it unchanged.
		case ParseState.Parsed:
			return;
		case ParseState.Resolved:
			break;
		default:
			return;
		}
		this.IsDirty = true;
	}

	private int referenceIndex;
}
