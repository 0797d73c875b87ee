/// <summary>
/// Wraps one immutable decimal as a value object whose equality, hashing and operators all compare
/// only that decimal. It also exposes the value as a repeated triple and a dimensions kind through
/// IDimensionsProvider, and offers shared zero and one instances.
/// </summary>
internal sealed class Amount : IDimensionsProvider, System.IEquatable<Amount>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly ColorSpaceKind colorSpaceKind;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly decimal value;

    public Amount(decimal value)
    {
        this.value = value;
    }

    /// <summary>
    /// The fields are readonly, so GetZero and GetOne can hand every caller the same instance.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly Amount zero = new Amount(decimal.Zero);

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private static readonly Amount one = new Amount(decimal.One);

    public static Amount GetZero()
    {
        return Amount.zero;
    }

    public static Amount GetOne()
    {
        return Amount.one;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ColorSpaceKind GetDimensions()
    {
        return this.colorSpaceKind;
    }

    public decimal Value() => this.value;

    /// <summary>
    /// All three slots repeat the single value, so 2.5 gives (2.5, 2.5, 2.5).
    /// </summary>
    public (decimal, decimal, decimal) GetBounds()
    {
        return new System.ValueTuple<decimal, decimal, decimal>(this.Value(), this.Value(), this.Value());
    }

    public override bool Equals(object other) => this.Equals(other as Amount);

    /// <summary>
    /// Only the decimal is compared, so 1.0m equals 1.00m; colorSpaceKind plays no part.
    /// </summary>
    public bool Equals(Amount other)
    {
        return other != null && this.Value() == other.Value();
    }

    public override int GetHashCode()
    {
        // Decimal hashing follows decimal equality, so 1.0m and 1.00m hash alike, matching Equals.
        return this.Value().GetHashCode();
    }

    /// <summary>
    /// The default comparer settles null operands by reference before calling Equals(Amount), so
    /// two nulls compare equal and a null left side does not throw.
    /// </summary>
    public static bool operator ==(Amount left, Amount right) => System.Collections.Generic.EqualityComparer<Amount>.Default.Equals(left, right);

    public static bool operator !=(Amount left, Amount right) => !(left == right);

    public override string ToString()
    {
        // The value is formatted through a format string fetched from StringTable.
        return string.Format(StringTable.plg(-909070362), Value());
    }
}
