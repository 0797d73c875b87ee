/// <summary>
/// Holds a dash pattern as a WeightedSeries built from the decimals and the integer passed in, and
/// reports it under the name d[]. Render passes the pattern to the drawing context's SetFont.
/// WriteTo writes the values between &lt;Array&gt; and &lt;/Array&gt; with separators between them,
/// then the offset from GetOffset, then d[] and a terminator. With no values, only the two tags
/// appear before the offset.
/// </summary>
internal sealed class DashOperator : IReportExporter
{
    public const string Symbol = "d";
    readonly WeightedSeries _value;

    public DashOperator(decimal[] l, int c)
    {
        _value = new WeightedSeries(c, l);
    }
    public string GetName()
    {
        return "d[]";
    }
    #region Public Properties
    public WeightedSeries GetPattern() { return _value; }
    #endregion
    public void Render(IPdfDrawingContext a)
    {
        a.SetFont(GetPattern());
    }
    public void WriteTo(System.IO.Stream s)
    {
        StreamWriterExtensions.WriteText(s, "<Array>", false);

        for (int i = 0; i < _value.Values.Count; i++)
        {
            decimal single = _value.Values[i];
            StreamWriterExtensions.WriteDecimal(s, single);

            if (i < _value.Values.Count - 1)
                StreamWriterExtensions.WriteSeparator(s);
        }
        StreamWriterExtensions.WriteText(s, "</Array>", false);
        StreamWriterExtensions.WriteSeparator(s);

        StreamWriterExtensions.WriteDecimal(s, (decimal)_value.GetOffset());
        StreamWriterExtensions.WriteSeparator(s);
        StreamWriterExtensions.WriteText(s, "d[]", false);
        StreamWriterExtensions.WriteTerminator(s);
    }
    public override string ToString()
    {
        return string.Format("{0}:[{1}] d:{2} d[]", _value.Values, _value.GetOffset(), "d[]");
    }
}
