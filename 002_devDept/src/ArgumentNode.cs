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

    public int lrc() => (int)value;

    public long lrd() => (long)value;

    public int GetInt() => lrc();

    public int ToInt32() => lrc();

    public double GetDouble() => (double)value;

    /// <summary>
    /// The object number when this number opens an indirect reference (n g R).
    /// </summary>
    public long GetObjectNumber() => lrd();

    /// <summary>
    /// The generation number when this number is the second of an indirect reference (n g R).
    /// </summary>
    public int GetGeneration() => lrc();

    public bool Equals(Expression2 other) => other is ArgumentNode number && number.GetItem() == GetItem();

    public override bool Equals(object obj) => Equals(obj as Expression2);

    public override int GetHashCode() => value.GetHashCode();

    public override string ToString() => value.ToString(CultureInfo.InvariantCulture);
}
