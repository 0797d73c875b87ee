/*
 * Joins the annotation symbols of one line model into plain text, in entry order. Empty texts are
 * skipped, and runs of spaces collapse to a single space. A line break is added when two word
 * symbols lie far enough apart vertically, as judged from their font sizes. A space is inserted
 * when the horizontal gap between adjacent non-space symbols passes ThresholdCalculator. The
 * "flag" variable records that a separator has just been emitted, so no second one follows it.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal static class TextLayout
{
    public static string BuildText(ModelContext line, bool addExtraLineBetweenParagraphsIfInsertionChange)
    {
        Annotation2 previous;
        StringBuilder stringBuilder = new StringBuilder();
        previous = null;
        // This is true right after a space or a line break has been appended; it blocks further
        // spaces until real text follows.
        bool flag = false;
        for (int i = 0; i < line.GetEntries().Count; i++)
        {
            Annotation2 symbol = line.GetEntries()[i];
            if (!string.IsNullOrEmpty(symbol.GetText()))
            {
                if (symbol.GetText() == " ")
                {
                    bool flag3;
                    // A space is kept only if no separator is pending and the previous symbol does
                    // not start a new line relative to it; with no previous symbol, the space is
                    // always kept.
                    if (!flag && ((previous == null) || !IsWordSpacing(previous, symbol, line, out flag3)))
                    {
                        stringBuilder.Append(' ');
                        previous = symbol;
                        flag = true;
                    }
                }
                else
                {
                    flag = false;
                    if (previous != null)
                    {
                        bool flag2;
                        // The comparison is with the nearest earlier non-whitespace symbol,
                        // because "previous" may be the space just emitted.
                        if (IsWordSpacing(GetWordSymbolBefore(line, i), symbol, line, out flag2))
                        {
                            if (previous.GetText() == " ")
                            {
                                // A space just before a line break is removed, so lines do not end
                                // in a blank.
                                stringBuilder.Remove(stringBuilder.Length - 1, 1);
                            }
                            stringBuilder.AppendLine();
                            // Non-short-circuit "&" is used, but both operands are plain bools, so
                            // the result matches "&&". The extra blank line is added only when the
                            // vertical jump was large and went downward.
                            if (addExtraLineBetweenParagraphsIfInsertionChange & flag2)
                            {
                                stringBuilder.AppendLine();
                            }
                            flag = true;
                        }
                        else if (previous.GetText() != " ")
                        {
                            // The horizontal gap is measured from the end X of the previous symbol
                            // to the start X of the current one.
                            Point2 point = symbol.GetStart();
                            double num = point.GetX();
                            point = previous.GetEnd();
                            if (ThresholdCalculator.IsAboveThreshold(num - point.GetX(), previous))
                            {
                                stringBuilder.Append(' ');
                                flag = true;
                            }
                        }
                    }
                    stringBuilder.Append(symbol.GetText());
                    previous = symbol;
                }
            }
        }
        return stringBuilder.ToString();
    }

    private static Annotation2 GetWordSymbolBefore(ModelContext line, int index)
    {
        // Scans backward past empty and whitespace-only entries; returns null when nothing earlier
        // has visible text.
        for (int i = index - 1; i >= 0; i--)
        {
            Annotation2 symbol = line.GetEntries()[i];
            if (!string.IsNullOrWhiteSpace(symbol.GetText()))
            {
                return symbol;
            }
        }
        return null;
    }

    private static bool IsWordSpacing(Annotation2 previous, Annotation2 current, ModelContext line, out bool insertionChange)
    {
        insertionChange = false;
        if (previous == null)
        {
            return false;
        }
        // Both font sizes are rounded and the smaller is the reference. With sizes 10 and 12, the
        // reference is 10: a Y difference of 12 (>9) counts as a new line, while 20 (>17) also
        // sets insertionChange when the previous symbol's Y is larger.
        int num = (int)Math.Round(previous.GetFontSize());
        int num2 = (int)Math.Round(current.GetFontSize());
        int num3 = num2 < num ? num2 : num;
        double num4 = Math.Abs(previous.GetStart().GetY() - current.GetStart().GetY());
        if (num4 > (num3 * 1.7))
        {
            if (previous.GetStart().GetY() > current.GetStart().GetY())
            {
                insertionChange = true;
            }
            return true;
        }
        return num4 > (num3 * 0.9);
    }
}
