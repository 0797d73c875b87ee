using System;
using System.Globalization;

/// <summary>
/// A number object read from or written to a PDF file (integer or real), held as a decimal.
/// </summary>
internal sealed class ArgumentNode : IEquatableLookup<decimal>, Expression2, IEquatable<Expression2>
{
    readonly decimal value;

    public ArgumentNode(decimal value)
    {
        this.value = value;
    }

    public decimal GetItem() => value;

    public int GetInt() => (int)value;

    public long GetLong() => (long)value;

    public double GetDouble() => (double)value;

    /// <summary>
    /// True when the number has a fractional part, so it must be written as a real.
    /// </summary>
    public bool IsDecimal() => value != decimal.Truncate(value);

    public bool Equals(Expression2 other) => other is ArgumentNode number && number.GetItem() == GetItem();

    public override bool Equals(object obj) => Equals(obj as Expression2);

    public override int GetHashCode() => value.GetHashCode();

    public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
}
