using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using devDept.Serialization;
using System;
using System.Collections.Generic;

internal sealed class ParseNode : Element2
{
    private int referenceIndex;

    internal ParseNode(int id, string name, string text, System.Collections.Generic.Dictionary<int, Element2> elements, ref int position, bool strict) : base(id, name, text, elements, ref position, strict)
    {
        this.referenceIndex = -1;
        this.Reset(elements, strict);
    }

    /// <summary>
    /// Counts non-overlapping matches: "aa" in "aaaa" gives 2. An empty pattern gives 0.
    /// </summary>
    public static int CountOccurrences(string text, string pattern)
    {
        int count = 0;
        if (pattern.Length > 0 && text.Contains(pattern))
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text.Substring(i).Length >= pattern.Length && text.Substring(i, pattern.Length).Equals(pattern))
                {
                    count++;
                    // Skips past the match so overlapping occurrences are not counted.
                    i = (i + pattern.Length) - 1;
                }
            }
        }
        return count;
    }

    internal override void Reset(System.Collections.Generic.Dictionary<int, Element2> elements, bool strict)
    {
        this.Visited = false;
        var state = this.Kind;
        switch (state)
        {
        case ParseState2.Unparsed:
            string remaining = this.Text;
            string field = string.Empty;
            int value = -1;
            StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
            field = field.Trim();
            // Each field loses its first character after trimming; an empty field makes Remove
            // throw.
            field = field.Remove(0, 1);
            StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
            field = field.Trim();
            field = field.Remove(0, 1);
            StepValueHelper.SplitTopLevelComma(ref remaining, ref field);
            field = field.Trim();
            field = field.Remove(0, 1);
            // Only the third top-level field is kept. TryParse sets value to 0 on failure, so
            // referenceIndex becomes 0, not -1.
            int.TryParse(field, out value);
            this.referenceIndex = value;
            this.Visited = false;
            this.Kind = ParseState2.Resolved;
            return;
        case ParseState2.Parsed:
            break;
        // Only Revisit leaves Visited true; every other state clears it at the top.
        case ParseState2.Resolved:
            this.Visited = true;
            break;
        }
    }
}
