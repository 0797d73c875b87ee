/*
 * Static string helpers. FormatTemplate fills named brace placeholders from parallel name and
 * value arrays, RemoveBetweenMarkers cuts a named marked section out of a text, and NextCounter
 * hands out increasing numbers stored in a session's custom data.
 */
using System;
using System.Text;

internal sealed class StringFormatter
{
	private StringFormatter()
	{
	}

	/// <summary>
	/// Replaces named placeholders in braces by the matching values; doubled braces are unescaped.
	/// </summary>
	public static string FormatTemplate(string template, string[] names, string[] values)
	{
		if (template == null)
		{
			return null;
		}
		// A template containing an underscore is first passed as a whole through
		// Formatter.FormatMessage.
		if (template.IndexOf('_') > -1)
		{
			template = Formatter.FormatMessage(template, Array.Empty<object>());
		}

		StringBuilder builder = new StringBuilder(template);
		string text = builder.ToString();
		int open = text.IndexOf('{');
		while (open > -1)
		{
			// A doubled opening brace loses one brace and the search continues after the one kept,
			// so it never starts a placeholder.
			if (open < text.Length - 1 && text[open + 1] == '{')
			{
				builder.Remove(open, 1);
				text = builder.ToString();
				open = text.IndexOf('{', open + 1);
				continue;
			}

			int close = text.IndexOf('}', open);
			if (close == -1)
			{
				break;
			}
			// Extra closing braces right after the first are removed until only one remains.
			while (close < text.Length - 1 && text[close + 1] == '}')
			{
				builder.Remove(close, 1);
				text = builder.ToString();
				close = text.IndexOf('}', close);
			}
			if (close == -1)
			{
				break;
			}

			if (close > open + 1)
			{
				string replacement = string.Empty;
				bool found = false;
				if (names != null && names.Length != 0)
				{
					for (int i = 0; i < names.Length; i++)
					{
						// Names match without regard to case and must have exactly the
						// placeholder's length; for example, "{Count} items" with name "count" and
						// value "3" gives "3 items".
						if (names[i] != null && names[i].Length == close - open - 1 && string.Compare(text, open + 1, names[i], 0, close - open - 1, true) == 0)
						{
							found = true;
							replacement = values[i];
							if (replacement == null || replacement == names[i])
							{
								if (names[i].StartsWith(StringLookup.GetString(1159740339)))
								{
									replacement = Formatter.FormatMessage(names[i], Array.Empty<object>());
								}
							}
							if (replacement == null)
							{
								replacement = string.Empty;
							}
							break;
						}
					}
				}
				if (found)
				{
					builder.Remove(open, close - open + 1);
					builder.Insert(open, replacement);
					// Scanning resumes after the inserted value, so braces inside a value are
					// never expanded; for an unknown name, scanning resumes just after its opening
					// brace.
					close = open + replacement.Length;
					text = builder.ToString();
				}
				else
				{
					close = open + 1;
				}
			}
			if (close >= text.Length)
			{
				break;
			}
			open = text.IndexOf('{', close);
		}
		return text;
	}

	/// <summary>
	/// Removes the section that starts with the opening marker of the given name up to its closing marker.
	/// </summary>
	public static string RemoveBetweenMarkers(string text, string name)
	{
		if (text == null || name == null)
		{
			return text;
		}
		int start = text.IndexOf(string.Format(StringLookup.GetString(1159740357), name));
		if (start == -1)
		{
			return text;
		}
		string endMarker = string.Format(StringLookup.GetString(1159740398), name);
		int end = text.IndexOf(endMarker, start);
		if (end == -1)
		{
			return text.Substring(0, start);
		}
		// The cut runs from the start marker through the end marker plus one following character,
		// clamped to the end of the text; when there is no end marker, everything from the start
		// marker on is dropped.
		return text.Substring(0, start) + text.Substring(Math.Min(end + endMarker.Length + 1, text.Length));
	}

	/// <summary>
	/// Returns the current counter stored in the session and increments it.
	/// </summary>
	public static string NextCounter(LicenseSession session)
	{
		if (session == null)
		{
			throw new ArgumentNullException(StringLookup.GetString(1159740405));
		}
		object stored = session.GetCustomData()[StringLookup.GetString(1159739912)];
		int current;
		// A missing entry counts as first use: the call returns "1" and stores 2.
		if (stored == null)
		{
			stored = 2;
			current = 1;
		}
		else
		{
			// The counter is stored as a boxed int; each call stores current plus one.
			current = (int)stored;
			stored = current + 1;
		}
		session.GetCustomData()[StringLookup.GetString(1159739912)] = stored;
		return current.ToString();
	}
}
