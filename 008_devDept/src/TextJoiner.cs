using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using devDept.Eyeshot.Control;

internal static class TextJoiner
{
    private static readonly HashSet<string> _gapLabels = new HashSet<string> {ResourceStrings.GetString(984733434), ResourceStrings.GetString(984733426), ResourceStrings.GetString(984733418)};

    public static string Join(ReportElement report, bool preserveLineBreaks)
    {
        var element = report;
        var options = new JoinOptions();
        options.SetPreserveLineBreaks(preserveLineBreaks);
        return Join(report: element, options: options);
    }

    /// <summary>
    /// Joins element labels from the report into text. Empty labels are skipped, one space is
    /// emitted for each run of space labels, and line breaks are inserted when the vertical
    /// position changes.
    /// </summary>
    public static string Join(ReportElement report, JoinOptions options)
    {
        // A null options value falls back to defaults, with both flags false.
        if (options == null)
        {
            options = new JoinOptions();
        }

        var builder = new StringBuilder();
        ShapeElement current;
        ShapeElement previous = null;
        var spaceAdded = false;
        for (var index = 0; index < report.GetElements().Count; index++)
        {
            current = report.GetElements()[index];
            if (string.IsNullOrEmpty(current.GetLabel()))
            {
                continue;
            }

            // Labels in the gap set are replaced with a space element that keeps the same
            // geometry, so they are handled by the space logic below.
            if (options.GetUseSpaceGaps() && _gapLabels.Contains(current.GetLabel()))
            {
                current = new ShapeElement(
                            ResourceStrings.GetString(984740881), 
                            current.GetBrush(), 
                            current.GetStartPoint(),
                            current.GetEndPoint(), 
                            current.GetWeight(), 
                            current.GetScale(), 
                            current.GetFont(), 
                            current.GetKind(), 
                            current.GetStrokeFill(),
                            current.GetSecondaryFill(), 
                            current.GetAngle(), 
                            current.GetLayer(),
                            null);
            }

            // Only the first space in a run is written; spaceAdded suppresses the spaces that
            // follow it until a non-space label resets the flag.
            if (current.GetLabel() == ResourceStrings.GetString(984740881) && !spaceAdded)
            {
                // A space that falls at a line break is dropped, because the line break itself
                // separates the words.
                if (previous == null || !IsLineBreak(
                                             first: previous, 
                                             second: current, 
                                             report: report, 
                                             isParagraph: out _))
                {
                    builder.Append(value: ' ');
                    previous = current;
                    spaceAdded = true;
                }
            }
            else
            {
                spaceAdded = false;
                if (previous != null && current.GetLabel() != ResourceStrings.GetString(984740881))
                {
                    // The comparison uses the nearest earlier non-whitespace element rather than
                    // previous, so a space element does not hide a change of line.
                    if (IsLineBreak(
                             first: FindPreviousVisible(report: report, index: index), 
                             second: current, 
                             report: report, 
                             isParagraph: out var isParagraph))
                    {
                        // A trailing space written just before the break is removed, so no line
                        // ends with a space.
                        if (previous.GetLabel() == ResourceStrings.GetString(984740881))
                        {
                            builder.Remove(
                                     startIndex: builder.Length - 1, 
                                     length: 1);
                        }

                        builder.AppendLine();
                        // The non-short-circuit & evaluates both operands; the extra blank line
                        // appears only when both are true.
                        if (options.GetPreserveLineBreaks() & isParagraph)
                        {
                            builder.AppendLine();
                        }

                        spaceAdded = true;
                    }
                    else if (previous.GetLabel() != ResourceStrings.GetString(984740881))
                    {
                        Point2D2 point;
                        point = current.GetStartPoint();
                        var startX = point.aaqg();
                        point = previous.GetEndPoint();
                        // On the same line, a space is inserted when the horizontal gap between
                        // the end of previous and the start of current passes the HitTest check
                        // against previous.
                        if (HitTest.IsAbove(startX - point.aaqg(), previous))
                        {
                            builder.Append(value: ' ');
                            spaceAdded = true;
                        }
                    }
                }

                builder.Append(value: current.GetLabel());
                previous = current;
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Returns null when nothing before index has visible text; IsLineBreak then returns false.
    /// </summary>
    private static ShapeElement FindPreviousVisible(ReportElement report, int index)
    {
        for (var position = index - 1; position >= 0; position--)
        {
            var element = report.GetElements()[position];
            if (!string.IsNullOrWhiteSpace(value: element.GetLabel()))
            {
                return element;
            }
        }

        return null;
    }

    /// <summary>
    /// Two elements count as being on different lines when their vertical start positions differ by
    /// more than 0.9 times the smaller rounded GetAngle value. A gap above 1.7 times that value,
    /// with the first element higher on the Y axis than the second, also marks a paragraph.
    /// Example: sizes 10 and 12 give size 10; a distance of 12 is a line break only, and a distance
    /// of 20 with the first Y greater is a paragraph.
    /// </summary>
    private static bool IsLineBreak(ShapeElement first, ShapeElement second, ReportElement report, out bool isParagraph)
    {
        isParagraph = false;
        // Without an earlier visible element no line break can be detected.
        if (first == null)
        {
            return false;
        }

        var firstSize = (int)Math.Round(value: first.GetAngle());
        var secondSize = (int)Math.Round(value: second.GetAngle());
        int size = secondSize < firstSize ? secondSize : firstSize;
        var distance = Math.Abs(value: first.GetStartPoint().aaqh() - second.GetStartPoint().aaqh());
        if (distance > size * 1.7)
        {
            if (first.GetStartPoint().aaqh() > second.GetStartPoint().aaqh())
            {
                isParagraph = true;
            }
        }

        return distance > size * 0.9;
    }

    public sealed class JoinOptions
    {
        private bool _preserveLineBreaks;
        private bool _useSpaceGaps;

        #region Property Methods

        public bool GetPreserveLineBreaks()
        {
            return _preserveLineBreaks;
        }

        public void SetPreserveLineBreaks(bool value)
        {
            _preserveLineBreaks = value;
        }

        public bool GetUseSpaceGaps()
        {
            return _useSpaceGaps;
        }

        public void SetUseSpaceGaps(bool value)
        {
            _useSpaceGaps = value;
        }

        #endregion
    }
}
