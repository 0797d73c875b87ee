using System;

/// <summary>
/// An indirect object of a PDF file (n g obj ... endobj): its number and generation, the byte
/// position it starts at, and the value it holds.
/// </summary>
internal sealed class PdfObject : IEquatableLookup<Expression2>, Expression2, IEquatable<Expression2>
{
    readonly long position;
    readonly CompositeKey key;
    readonly Expression2 value;

    public PdfObject(long position, CompositeKey key, Expression2 value)
    {
        this.position = position;
        this.key = key;
        this.value = value;
    }

    public long GetPosition() => position;

    public CompositeKey GetKey() => key;

    public Expression2 GetItem() => value;

    public bool Equals(Expression2 other) =>
        other is PdfObject obj && obj.GetKey().Equals(GetKey()) && Equals(obj.GetItem(), GetItem());

    public override string ToString() => key.GetPrimaryValue() + " " + key.GetSecondaryValue() + " obj " + value;
}
