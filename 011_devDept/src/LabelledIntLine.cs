/*
 * Holds three element-side pieces. A cross-section layout is built from two cones and a cylinder
 * placed by tangent geometry. A triangle type converts itself to a surrogate. A labelled line
 * record from a text file parses its comma-separated fields in stages, moving from unparsed to
 * parsed to resolved across repeated Reset calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using devDept.Geometry;
using devDept.Serialization;

internal sealed class CrossSectionBuilder : LayoutBase
{
    public CrossSectionBuilder()
    {
    }

    /// <summary>
    /// Math.Tan treats HeadingLenghth and RightOffset as angles in radians; for example, Width 10
    /// with HeadingLenghth π/4 gives num = 5 / 1 = 5.
    /// </summary>
    public CrossSectionBuilder(double Width, double HeadingLenghth, double LeftOffset, double RightOffset) 
    {
        Cutter cutter = new ConeGeometry(Width, HeadingLenghth, 10.0);
        Cutter cutter2 = new ConeGeometry(LeftOffset, RightOffset, 10.0);
        Cutter cutter3 = new Cylinder(LeftOffset, 20.0);
        double num = Width / 2.0 / Math.Tan(HeadingLenghth);
        double num3 = -(Width / 2.0 / Math.Tan(RightOffset) - num);
        double num2 = LeftOffset / 2.0 / Math.Tan(RightOffset) + num3;
        double num4 = num2;
        AddFeature(cutter, Width / 2.0, num, 0.0);
        AddFeature(cutter2, LeftOffset / 2.0, num2, num3);
        AddFeature(cutter3, LeftOffset / 2.0, num2 + 20.0, num4);
        Thickness = 30.0;
    }
}


internal sealed partial class ExtendedIndexTriangle
{
    /// <summary>
    /// Returns a FemIndexTriangleExSurrogate built from this instance.
    /// </summary>
    public override IndexLineSurrogate ConvertToSurrogate()
    {
        return new FemIndexTriangleExSurrogate(this);
    }
}


internal sealed class LabelledIntLine : Element2
{
    private int pointNodesId;

    private string label;

    internal LabelledIntLine(int pointNodesId, string numberInFile, string data, Dictionary<int, Element2> dataContainer, ref int traceLevel, bool skipAxisDefinition) : base(pointNodesId, numberInFile, data, dataContainer, ref traceLevel, skipAxisDefinition)
    {     
        // These are set before Reset so that an unparsed record starts with no node id and no
        // label.
        this.pointNodesId = -1;
        label = null;
       
        Reset(dataContainer, skipAxisDefinition);
    }


    /// <summary>
    /// Each call advances one stage: Unparsed parses the text, Parsed becomes Resolved once a label
    /// exists, and Resolved only marks the element visited.
    /// </summary>
    internal override void Reset(Dictionary<int, Element2> dataContainer, bool skipAxisDefinition)
    {
        Visited = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                string remaining = Text;
                string token = string.Empty;
                int number = -1;
                // Each field is trimmed and loses its first character, so every one must be
                // non-empty, since Remove(0, 1) needs at least one character; the first field is
                // read and discarded.
                StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                // int.TryParse leaves number at 0 when the field is not an integer, so
                // pointNodesId becomes 0 rather than -1.
                int.TryParse(token, out number);
                pointNodesId = number;
                StepValueHelper.SplitTopLevelComma(ref remaining, ref token);
                token = token.Trim();
                token = token.Remove(0, 1);
                label = token;
                Visited = false;
                Kind = ParseState2.Parsed;
                return;
            case ParseState2.Parsed:
                if (label != null)
                {
                    Visited = true;
                    Kind = ParseState2.Resolved;
                }
                return;
            case ParseState2.Resolved:
                Visited = true;
                return;
        }
    }
}

