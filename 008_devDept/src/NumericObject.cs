/*
 * Wraps one decimal as an immutable expression value. Equality and hashing go by the numeric
 * value, so two instances holding equal decimals compare equal, and ToString formats with the
 * invariant culture. The static fields are ready-made shared instances of common numbers.
 */
using System;
using System.Diagnostics;
using System.Globalization;

#nullable disable
internal sealed class NumericObject : IValueProvider<Decimal>, Expression2, IEquatable<Expression2>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly Decimal value;
  /// <summary>
  /// Equals compares values, so a newly built NumericObject for -1 still equals MinusOne.
  /// </summary>
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject MinusOne = new NumericObject(new Decimal(-1));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Zero = new NumericObject(new Decimal(0));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject One = new NumericObject(new Decimal(1));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Two = new NumericObject(new Decimal(2));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Three = new NumericObject(new Decimal(3));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Four = new NumericObject(new Decimal(4));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Five = new NumericObject(new Decimal(5));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Six = new NumericObject(new Decimal(6));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Seven = new NumericObject(new Decimal(7));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Eight = new NumericObject(new Decimal(8));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Nine = new NumericObject(new Decimal(9));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Ten = new NumericObject(new Decimal(10));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Eleven = new NumericObject(new Decimal(11));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Twelve = new NumericObject(new Decimal(12));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Thirteen = new NumericObject(new Decimal(13));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Fourteen = new NumericObject(new Decimal(14));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Fifteen = new NumericObject(new Decimal(15));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Sixteen = new NumericObject(new Decimal(16));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Seventeen = new NumericObject(new Decimal(17));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Eighteen = new NumericObject(new Decimal(18));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Nineteen = new NumericObject(new Decimal(19));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Twenty = new NumericObject(new Decimal(20));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Hundred = new NumericObject(new Decimal(100));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject FiveHundred = new NumericObject(new Decimal(500));
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  public static readonly NumericObject Thousand = new NumericObject(new Decimal(1000));

  public decimal GetValue()
  {
    return this.value;
  }

  public bool HasFraction()
  {
    // Compares the value with its floor: 2.5 and -2.5 (floor -3) have a fraction, 3.0 does not.
    return Decimal.Floor(this.GetValue()) != this.GetValue();
  }

  /// <summary>
  /// The explicit decimal conversion truncates toward zero, so 2.9 gives 2 and -2.9 gives -2, and
  /// it throws OverflowException outside the int range.
  /// </summary>
  public int ToInt() => (int) this.GetValue();

  /// <summary>
  /// Same truncation, with the long range as the limit.
  /// </summary>
  public long ToLong() => (long) this.GetValue();

  /// <summary>
  /// Converting to double can round values that need more precision than a double holds.
  /// </summary>
  public double ToDouble() => (double) this.GetValue();

  public NumericObject(Decimal value) => this.value = value;

  public bool Equals(Expression2 other)
  {
    // Only another NumericObject can be equal; decimal equality ignores scale, so 1.0 and 1.00
    // match.
    if (object.ReferenceEquals((object) this, (object) other))
      return true;
    NumericObject number = other as NumericObject;
    if (number == null)
      return false;
    return this.GetValue() == number.GetValue();
  }

  /// <summary>
  /// Objects that are not Expression2, and null, become null here and compare unequal.
  /// </summary>
  public override bool Equals(object obj) => this.Equals(obj as Expression2);

  /// <summary>
  /// Equal decimals hash alike even with differing scales, which keeps hashing consistent with
  /// Equals.
  /// </summary>
  public override int GetHashCode() => this.GetValue().GetHashCode();

  public override string ToString()
  {
    // Invariant formatting uses '.' as the separator and keeps the stored scale, so 1.50 prints as
    // 1.50.
    return this.GetValue().ToString((IFormatProvider) NumberFormatInfo.InvariantInfo);
  }
}
