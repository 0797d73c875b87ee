using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

internal sealed class LinkRecord : Element2
{
    private int _contentIndex;
    internal IndexedSection Content;
    internal LinkRecord(int code, string rawValue, string layerName, Hashtable variables) : base(code, rawValue, layerName, variables)
    {
        _contentIndex = -1;
        Content = null;
        ResolveState();
    }
    internal override void ResolveState()
    {
        base.Success = false;
        switch (base._state)
        {
            case ParseState.Initial:
                {
                    string text = _rawValue;
                    string s = string.Empty;
                    int result = -1;
                    ValueTextHelper.SplitTopLevelComma(ref text, ref s);
                    s = s.Trim();
                    // The first field is split off and discarded. Only the second field, minus its
                    // first character, is parsed as the content index.
                    s = s.Remove(0, 1);
                    ValueTextHelper.SplitTopLevelComma(ref text, ref s);
                    s = s.Trim();
                    s = s.Remove(0, 1);
                    // If parsing fails, TryParse sets the result to 0, not -1. That 0 becomes the
                    // index looked up in Synchronized.
                    int.TryParse(s, out result);
                    _contentIndex = result;
                    base.Success = false;
                    _state = ParseState.Synchronized;
                    break;
                }
            case ParseState.Synchronized:
                {
                    // The record reaches Executed only once the index resolves to an
                    // IndexedSection. Until then it stays Synchronized.
                    Content = GetData(_contentIndex, Variables) as IndexedSection;
                    if (Content != null)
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
}
