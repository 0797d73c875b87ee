using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class CoordinateRecord2 : Element2
{
    private int _frameIndex;
    internal double X;
    internal double Y;
    internal CoordinateFrame Shape;
    internal CoordinateRecord2(int code, string rawValue, string layerName, Hashtable variables)
      : base(code, rawValue, layerName, variables)
    {
        _frameIndex = -1;
        X = 0.0;
        Y = 0.0;
        Shape = null;
        ResolveState();
    }
    public CoordinateRecord2(CoordinateFrame shape, double x, double y)
    {
        Shape = shape;
        X = x;
        Y = y;
    }
    /// <summary>
    /// This is a state machine that advances one stage per call. Initial parses the raw text,
    /// Synchronized resolves the frame index against Variables, and Executed only reports success.
    /// Success stays false until the referenced frame is found.
    /// </summary>
    internal override void ResolveState()
    {
        base.Success = false;
        switch (base._state)
        {
            case ParseState.Initial:
                {
                    string str = _rawValue;
                    int index = str.IndexOf(StringResolver.Lookup(966134208));
                    // This strips the first character of the text on each pass for as long as the
                    // first marker appears anywhere in it. It is not only a leading trim.
                    while (index > -1)
                    {
                        str = str.Remove(0, 1);
                        index = str.IndexOf(StringResolver.Lookup(966134208));
                    }
                    // Every occurrence of the second marker is removed wherever it appears.
                    index = str.IndexOf(StringResolver.Lookup(966134232));
                    while (index > -1)
                    {
                        str = str.Remove(index, 1);
                        index = str.IndexOf(StringResolver.Lookup(966134232));
                    }
                    string s = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref s);
                    s = s.Trim();
                    // The first character of the first field is dropped before parsing the index.
                    // If the rest is not an integer, the index becomes -1.
                    s = s.Remove(0, 1);
                    int result;
                    if (int.TryParse(s, out result))
                    {
                        _frameIndex = result;
                    }
                    else
                    {
                        _frameIndex = -1;
                    }
                    string val2 = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref val2);
                    val2 = val2.Trim();
                    X = devDept.Geometry.Utility.DoubleParse(val2);
                    string val3 = string.Empty;
                    ValueTextHelper.SplitTopLevelComma(ref str, ref val3);
                    val3 = val3.Trim();
                    Y = devDept.Geometry.Utility.DoubleParse(val3);
                    // Parsing alone never counts as success. A second call is needed to resolve
                    // the frame.
                    base.Success = false;
                    _state = ParseState.Synchronized;
                    break;
                }
            case ParseState.Synchronized:
                {
                    // The state stays Synchronized while the lookup returns null or something
                    // other than a CoordinateFrame. Later calls retry the lookup.
                    Shape = GetData(_frameIndex, Variables) as CoordinateFrame;
                    if (Shape != null)
                    {
                        base.Success = true;
                        _state = ParseState.Executed;
                    }
                    break;
                }
            case ParseState.Executed:
                {
                    base.Success = true;
                    break;
                }
        }
    }
    internal int Report()
    {
        int result = 0;
        if (this != null)
        {
            string text = string.Empty;
            result = ModelExporter.BeginRecord(StringResolver.Lookup(966214758), ref text);
            // Shape must be resolved before this point. The frame number written to the output
            // comes from it.
            int num = Shape.WriteFrame();
            // X and Y are formatted with the invariant culture, so the decimal separator does not
            // depend on the user's locale.
            string val = string.Format(StringResolver.Lookup(966217520), num, X.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat), Y.ToString(StringResolver.Lookup(966206136), CultureInfo.InvariantCulture.NumberFormat));
            text += val;
            ModelExporter.GetOutput().WriteLine(text);
        }
        return result;
    }
}
