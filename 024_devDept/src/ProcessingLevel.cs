/// <summary>
/// Wraps a LineJoin that must lie between 0 and Bevel; anything else throws ArgumentException, and
/// the int constructor casts before validating. SaveTo passes the value to a drawing context's
/// ApplyMask. LoadFrom writes it to a stream as a decimal named with a table string. ToString
/// formats the numeric value together with that same table string. Symbol holds the constant "j".
/// </summary>
internal sealed class ProcessingLevel : IBlobSerializer
{
    public const string Symbol = "j";
    private readonly LineJoin kind;
    public ProcessingLevel(
        int a)
        : this((LineJoin)a)
    {
    }

    public ProcessingLevel(
        LineJoin
            a)
    {
        if (a < 0 || a > LineJoin.Bevel)
        {
            throw new System.ArgumentException(StringTable.GetString(873884863) + a.ToString());
        }

        kind = a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public string GetText()
    {
        return StringTable.GetString(873858850);
    }

    public LineJoin
        GetKind()
    {
        return kind;
    }

    public void
        SaveTo(
        IDrawingContext
            a)
    {
        a.ApplyMask(GetKind());
    }

    public void LoadFrom(System.IO.Stream a)
    {
        StreamWriterExtensions.WriteNamedDecimal(a, (decimal)(int)GetKind(), StringTable.GetString(873858850));
    }

    public override string ToString()
    {
        return string.Format(StringTable.GetString(873896162), (int)GetKind(), StringTable.GetString(873858850));
    }
}
