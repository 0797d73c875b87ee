using System;

/// <summary>
/// An indirect reference (n g R) to an object of a PDF file: the object number and generation.
/// </summary>
internal sealed class PdfReference : IEquatableLookup<CompositeKey>, Expression2, IEquatable<Expression2>
{
    readonly CompositeKey key;

    public PdfReference(CompositeKey key)
    {
        this.key = key;
    }

    public CompositeKey GetItem() => key;

    public bool Equals(Expression2 other) => other is PdfReference reference && reference.GetItem().Equals(GetItem());

    public override bool Equals(object obj) => Equals(obj as Expression2);

    public override int GetHashCode() => key.GetHashCode();

    public override string ToString() => key.GetPrimaryValue() + " " + key.GetSecondaryValue() + " R";
}
