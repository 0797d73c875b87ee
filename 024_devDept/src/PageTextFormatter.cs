/*
 * Rebuilds plain text from a PageLayout's text runs in order, choosing a space, a line break or
 * nothing at each join. Runs with empty labels are skipped, and with NormalizeKeywords set any run
 * whose label is in the keyword set is copied with the spacer label, string table entry 873906206,
 * in its place. A spacer run adds one space unless output already ends in a separator or the run
 * starts a new line. Other runs follow a line break when IsLineBreak sees enough vertical
 * distance, doubled under KeepBlankLines, or a space when WordGapThreshold accepts the horizontal
 * gap.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class PageTextFormatter
{
	private static readonly HashSet<string> keywords = new HashSet<string>()
	{
		StringTable.GetString(873916071),
		StringTable.GetString(873916079),
		StringTable.GetString(873916055)
	};

	public static string Format(PageLayout layout, bool keepBlankLines)
	{
		PageLayout source = layout;
		// Only keepBlankLines is set here; keyword normalisation stays off.
		PageTextFormatter.FormatOptions options = new PageTextFormatter.FormatOptions();
		options.SetKeepBlankLines(keepBlankLines);
		return Format(source, options);
	}

	public static string Format(PageLayout layout, PageTextFormatter.FormatOptions options)
	{
		// A null options object behaves like default options, with no blank lines kept and no
		// keyword normalisation.
		if (options == null)
		{
			options = new PageTextFormatter.FormatOptions();
		}

		LineAnnotation current, previous;
		StringBuilder builder = new StringBuilder();
		previous = null;
		// True when the last output was a space or line break, so a spacer run never adds a second
		// separator.
		bool separated = false;

		for (int index = 0; index < layout.GetTextRuns().Count; index++)
		{
			current = layout.GetTextRuns()[index];
			if (string.IsNullOrEmpty(current.GetLabel()))
			{
				continue;
			}

			if (options.NormalizeKeywords() && keywords.Contains(current.GetLabel()))
			{
				current = new LineAnnotation(StringTable.GetString(873906206), current.GetColor(), current.GetStart(), current.GetEnd(), current.GetStartWidth(), current.GetEndWidth(), current.GetDecoration(), current.GetKind(), current.GetStrokePaint(), current.GetHoverPaint(), current.GetOpacity(), current.GetLayer(), null);
			}

			if (current.GetLabel() == StringTable.GetString(873906206))
			{
				bool blankLine;
				// previous only moves to a spacer run when its space is written, so a sequence of
				// spacers adds at most one space.
				if (!separated && (previous == null || !IsLineBreak(previous, current, layout, out blankLine)))
				{
					builder.Append(' ');
					previous = current;
					separated = true;
				}
			}
			else
			{
				separated = false;
				if (previous != null && current.GetLabel() != StringTable.GetString(873906206))
				{
					bool blankLine;
					// The break test uses the last run with a non-whitespace label rather than
					// previous, so a spacer run in between does not change the vertical
					// comparison.
					if (IsLineBreak(FindPreviousNonBlank(layout, index), current, layout, out blankLine))
					{
						// A space written just before the break is removed so the line does not
						// end in a space.
						if (previous.GetLabel() == StringTable.GetString(873906206))
						{
							builder.Remove(builder.Length - 1, 1);
						}
						builder.AppendLine();
						if (options.KeepBlankLines() & blankLine)
						{
							builder.AppendLine();
						}
						separated = true;
					}
					else if (previous.GetLabel() != StringTable.GetString(873906206))
					{
						double startX = current.GetStart().GetX();
						// Adjacent same-line runs with no gap between them get a space only when
						// WordGapThreshold accepts the horizontal distance.
						if (WordGapThreshold.IsWithinThreshold(startX - previous.GetEnd().GetX(), previous))
						{
							builder.Append(' ');
							separated = true;
						}
					}
				}
				builder.Append(current.GetLabel());
				previous = current;
			}
		}
		return builder.ToString();
	}

	private static LineAnnotation FindPreviousNonBlank(PageLayout layout, int index)
	{
		for (int i = index - 1; i >= 0; i--)
		{
			LineAnnotation run = layout.GetTextRuns()[i];
			if (!string.IsNullOrWhiteSpace(run.GetLabel()))
			{
				return run;
			}
		}
		return null;
	}

	private static bool IsLineBreak(LineAnnotation previous, LineAnnotation current, PageLayout layout, out bool blankLine)
	{
		blankLine = false;
		if (previous == null)
		{
			return false;
		}
		// The smaller rounded GetOpacity value of the two runs is the height unit. With values 10
		// and 12 the unit is 10; a Y distance of 12 exceeds 9, so it is a line break, but not 17,
		// so no blank line.
		int previousHeight = (int)Math.Round(previous.GetOpacity());
		int currentHeight = (int)Math.Round(current.GetOpacity());
		int height = currentHeight < previousHeight ? currentHeight : previousHeight;
		double distance = Math.Abs(previous.GetStart().GetY() - current.GetStart().GetY());
		if (distance > height * 1.7)
		{
			// A blank line is flagged only when the previous run's Y is greater than the current
			// run's.
			if (previous.GetStart().GetY() > current.GetStart().GetY())
			{
				blankLine = true;
			}
		}
		return distance > height * 0.9;
	}

	public sealed class FormatOptions
	{
		private bool keepBlankLines;
		private bool normalizeKeywords;

		public FormatOptions()
		{
		}

		public bool KeepBlankLines()
		{
			return keepBlankLines;
		}

		public void SetKeepBlankLines(bool value)
		{
			keepBlankLines = value;
		}

		public bool NormalizeKeywords()
		{
			return normalizeKeywords;
		}

		public void SetNormalizeKeywords(bool value)
		{
			normalizeKeywords = value;
		}
	}
}
