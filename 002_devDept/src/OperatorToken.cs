using System;

/// <summary>
/// A bare keyword of a PDF file (R, obj, xref, a content stream operator ...). The keywords the
/// reader compares against are shared instances, so they compare by reference.
/// </summary>
internal sealed class OperatorToken : IEquatableLookup<string>, Expression2, IEquatable<Expression2>
{
    /// <summary>The R that closes an indirect reference (n g R).</summary>
    public static readonly OperatorToken Reference = new OperatorToken("R");

    public static readonly OperatorToken Obj = new OperatorToken("obj");

    public static readonly OperatorToken Xref = new OperatorToken("xref");

    readonly string text;

    OperatorToken(string text)
    {
        this.text = text;
    }

    public string GetItem() => text;

    public bool Equals(Expression2 other) => other is OperatorToken token && token.GetItem() == GetItem();

    public override string ToString() => text;
}
