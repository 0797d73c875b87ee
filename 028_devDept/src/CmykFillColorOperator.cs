/*
 * Holds four decimals that Load applies as an editor's canvas margins and that Save writes out as
 * operator text. GetName, Save and ToString all take the keyword from one resolved string.
 */
using System.IO;

/// <summary>
/// The k operator: four fill colour components (cyan, magenta, yellow, black) followed by the keyword on a single line.
/// </summary>
internal sealed class CmykFillColorOperator : IDocumentStore
{
    public const string Symbol = "k";

    private readonly decimal left;

    private readonly decimal top;

    private readonly decimal right;

    private readonly decimal bottom;

    public CmykFillColorOperator(decimal left, decimal top, decimal right, decimal bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    public string GetName()
    {
        return StringResolver.GetString(-436590111);
    }

    public decimal Left()
    {
        return left;
    }

    public decimal Top()
    {
        return top;
    }

    public decimal Right()
    {
        return right;
    }

    public decimal Bottom()
    {
        return bottom;
    }

    public void Load(IEntityEditor editor)
    {
        // The values reach SetMargins in the same left, top, right, bottom order as the
        // constructor takes them.
        editor.GetCanvas().SetMargins(Left(), Top(), Right(), Bottom());
    }

    public void Save(Stream stream)
    {
        // Each value is followed by a single space, so the keyword comes right after the last
        // value and the line ends after it.
        Serializer.WriteNumber(stream, Left());
        Serializer.WriteSpace(stream);
        Serializer.WriteNumber(stream, Top());
        Serializer.WriteSpace(stream);
        Serializer.WriteNumber(stream, Right());
        Serializer.WriteSpace(stream);
        Serializer.WriteNumber(stream, Bottom());
        Serializer.WriteSpace(stream);
        Serializer.WriteKeyword(stream, StringResolver.GetString(-436590111), false);
        Serializer.WriteNewLine(stream);
    }

    public override string ToString()
    {
        // The format string receives the four values as arguments 0 to 3 and the keyword as
        // argument 4.
        return string.Format(StringResolver.GetString(-436627330), new object[] { Left(), Top(), Right(), Bottom(), StringResolver.GetString(-436590111) });
    }
}
