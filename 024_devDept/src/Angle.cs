/*
 * Stores a plane angle as a single float in radians and converts it to and from revolutions,
 * degrees, degree-minute-second parts, milliradians and gradians through MathHelpers. An int
 * overlays the same four bytes and serves as the hash code. WrapSigned and WrapUnsigned fold the
 * value into one turn in place, while WrapSignedOf and WrapUnsignedOf wrap a copy. Arithmetic,
 * comparison and equality all work on the raw radian value without wrapping. The classification
 * tests compare against exact float constants for quarter, half and full turns, and text output
 * shows the angle in degrees.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Explicit layout puts radians and bits at offset 0, so bits reads the raw IEEE 754 bit pattern of
/// the float rather than a converted number.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct Angle: IComparable, IComparable<Angle>, IEquatable<Angle>, IFormattable
{
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    float radians;

    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    int bits;

    public Angle(float initValue, AngleUnit type)
    {
        // bits shares storage with radians. Assigning it first meets the rule that a struct
        // constructor must assign every field, and the switch below then overwrites the same
        // bytes.
        bits = 0;
        switch (type)
        {
            case AngleUnit.Revolutions:
                radians = MathHelpers.TurnsToRadians(initValue);
            break;
            case AngleUnit.Degrees:
                radians = MathHelpers.DegreesToRadians(initValue);
            break;
            case AngleUnit.Radians:
                radians = initValue;
            break;
            case AngleUnit.Gradians:
                radians = MathHelpers.GradiansToRadians(initValue);
            break;
            // An unrecognised unit yields a zero angle rather than an exception.
            default:
                radians = 0;
            break;
        }
    }

    /// <summary>
    /// Takes the ratio numerator / denominator directly as radians. A zero denominator gives an
    /// infinity or NaN under float division.
    /// </summary>
    public Angle(float numerator, float denominator)
    {
        bits = 0;
        radians = numerator / denominator;
    }

    /// <summary>
    /// Folds the angle into (-π, π]. IEEERemainder rounds the quotient to nearest, so its result
    /// can land on -π or just past π, and the two branches move those ends by one full turn.
    /// Example: 4 rad gives 4 - 2π ≈ -2.283 rad.
    /// </summary>
    public void WrapSigned()
    {
        var m = (float)Math.IEEERemainder(radians, 6.2831854820251465);
        if (m <= -3.1415927f)
            m += 6.2831855f;
        else if (m > 3.1415927f)
            m -= 6.2831855f;
        radians = m;
    }

    /// <summary>
    /// Folds the angle into [0, 2π). The % remainder keeps the sign of the dividend, so a negative
    /// result is shifted up one turn: -1 rad becomes -1 + 2π ≈ 5.283 rad.
    /// </summary>
    public void WrapUnsigned()
    {
        var m = radians % 6.2831855f;
        if (m < 0)
            m += 6.2831855f;
        radians = m;
    }

    public float GetTurns()
    {
        return MathHelpers.RadiansToTurns(radians);
    }

    public void SetTurns(float turns)
    {
        this.radians = MathHelpers.TurnsToRadians(turns);
    }

    public float GetDegrees()
    {
        return MathHelpers.RadiansToDegrees(radians);
    }

    public void SetDegrees(float degrees)
    {
        this.radians = MathHelpers.DegreesToRadians(degrees);
    }

    /// <summary>
    /// Returns only the minutes part of the degree value. For negative angles Ceiling truncates
    /// toward zero, so the minutes keep the angle's sign: 30.5° gives 30 and -30.5° gives -30.
    /// </summary>
    public float GetDegreeMinutes()
    {
        var g = MathHelpers.RadiansToDegrees(radians);
        if (g < 0)
        {
            var c = (float)Math.Ceiling(g);
            var m = (g - c) * 60;
            return m;
        }
        var f = (float)Math.Floor(g);
        return (g - f) * 60;
    }

    /// <summary>
    /// Keeps the whole degrees found by Floor and replaces the fraction with the given minutes:
    /// 30.7° with 15 minutes becomes 30 + 15/60 = 30.25°.
    /// </summary>
    public void SetDegreeMinutes(float amInMinutes)
    {
        var g = (float)Math.Floor(MathHelpers.RadiansToDegrees(radians));
        g += amInMinutes / 60;
        this.radians = MathHelpers.DegreesToRadians(g);
    }

    /// <summary>
    /// Returns the seconds part, truncating degrees and then minutes toward zero as
    /// GetDegreeMinutes does. For example, 10.2575° has 15.45 minutes and so about 27 seconds, and
    /// -10.2575° gives about -27.
    /// </summary>
    public float GetDegreeSeconds()
    {
        var g = MathHelpers.RadiansToDegrees(radians);
        if (g < 0)
        {
            var c = (float)Math.Ceiling(g);
            var m = (g - c) * 60;
            var s = (float)Math.Ceiling(m);
            return (m - s) * 60;
        }
        var f = (float)Math.Floor(g);
        var m1 = (g - f) * 60;
        var s1 = (float)Math.Floor(m1);
        return (m1 - s1) * 60;
    }

    /// <summary>
    /// Keeps the whole degrees and whole minutes and replaces the seconds. From 10.2575° (10°, 15')
    /// setting 30 seconds gives 15.5 minutes, which becomes 10 + 15.5/60 ≈ 10.2583°.
    /// </summary>
    public void SetDegreeSeconds(float angInSeconds)
    {
        var g = MathHelpers.RadiansToDegrees(radians);
        var f = (float)Math.Floor(g);
        var m = (float)Math.Floor((g - f) * 60);
        m += angInSeconds / 60;
        f += m / 60;
        this.radians = MathHelpers.DegreesToRadians(f);
    }

    public float GetRadians()
    {
        return radians;
    }

    public void SetRadians(float angInRadians)
    {
        this.radians = angInRadians;
    }

    /// <summary>
    /// One milliradian is 0.001 rad, so dividing by 0.001 scales radians by 1000.
    /// </summary>
    public float GetMilliradians()
    {
        return radians / 0.001f;
    }

    public void SetMilliradians(float angInMilliradians)
    {
        radians = angInMilliradians * 0.001f;
    }

    public float GetGradians()
    {
        return MathHelpers.RadiansToGradians(radians);
    }

    public void SetGradians(float gradians)
    {
        this.radians = MathHelpers.GradiansToRadians(gradians);
    }

    /// <summary>
    /// Uses an exact float comparison with π/2 on the unwrapped value, so an angle off by rounding
    /// or by whole turns reports false.
    /// </summary>
    public bool IsRightAngle()
    {
        return radians == 1.5707964f;
    }

    public bool IsStraight()
    {
        return radians == 3.1415927f;
    }

    public bool IsFull()
    {
        return radians == 6.2831855f;
    }

    /// <summary>
    /// Unlike IsRightAngle, this test runs on a copy wrapped into [0, 2π), so π/2 plus whole turns
    /// counts as a right angle when wrapping lands exactly on π/2.
    /// </summary>
    public bool IsNotRightAngle()
    {
        return WrapUnsignedOf(this).radians != 1.5707964f;
    }

    /// <summary>
    /// Acute, obtuse and reflex use strict bounds on the raw value. Exactly 0, π/2, π and 2π
    /// therefore belong to none of them, and negative or over-full angles are never classified.
    /// </summary>
    public bool IsAcute()
    {
        return (this.radians > 0f && this.radians < 1.5707964f);
    }

    public bool IsObtuse()
    {
        return (this.radians > 1.5707964f && this.radians < 3.1415927f);
    }

    public bool IsReflex()
    {
        return (this.radians > 3.1415927f && this.radians < 6.2831855f);
    }

    /// <summary>
    /// Computed without wrapping, so an angle above π/2 yields a negative complement. Supplement
    /// does the same against π.
    /// </summary>
    public Angle Complement()
    {
        return new Angle(1.5707964f - radians, AngleUnit.Radians);
    }

    public Angle Supplement()
    {
        return new Angle(3.1415927f - radians, AngleUnit.Radians);
    }

    /// <summary>
    /// The struct arrives as a copy, so wrapping it leaves the caller's variable unchanged.
    /// </summary>
    public static Angle WrapSignedOf(Angle value)
    {
        value.WrapSigned();
        return value;
    }

    public static Angle WrapUnsignedOf(Angle value)
    {
        value.WrapUnsigned();
        return value;
    }

    /// <summary>
    /// When both radian values are equal, value2 is returned. Max does the same.
    /// </summary>
    public static Angle Min(Angle value1, Angle value2)
    {
        if (value1.radians < value2.radians)
            return value1;
        else
            return value2;
    }

    public static Angle Max(Angle value1, Angle value2)
    {
        if (value1.radians > value2.radians)
            return value1;
        else
            return value2;
    }

    public static Angle Add(Angle value1, Angle value2)
    {
        return new Angle(value1.radians + value2.radians, AngleUnit.Radians);
    }

    public static Angle Subtract(Angle value1, Angle value2)
    {
        return new Angle(value1.radians - value2.radians, AngleUnit.Radians);
    }

    /// <summary>
    /// Multiply and Divide combine the raw radian numbers, so 2 rad times 3 rad gives an Angle of 6
    /// rad.
    /// </summary>
    public static Angle Multiply(Angle value1, Angle value2)
    {
        return new Angle(value1.radians * value2.radians, AngleUnit.Radians);
    }

    public static Angle Divide(Angle value1, Angle value2)
    {
        return new Angle(value1.radians / value2.radians, AngleUnit.Radians);
    }

    public static Angle Zero()
    {
        return new Angle(0f, AngleUnit.Radians);
    }

    public static Angle Quadrant()
    {
        return new Angle(1.5707964f, AngleUnit.Radians);
    }

    public static Angle Half()
    {
        return new Angle(3.1415927f, AngleUnit.Radians);
    }

    public static Angle Full()
    {
        return new Angle(6.2831855f, AngleUnit.Radians);
    }

    public static bool operator ==(Angle left, Angle right)
    {
        return left.radians == right.radians;
    }

    public static bool operator !=(Angle left, Angle right)
    {
        return left.radians != right.radians;
    }

    public static bool operator <(Angle left, Angle right)
    {
        return left.radians < right.radians;
    }

    public static bool operator >(Angle left, Angle right)
    {
        return left.radians > right.radians;
    }

    public static bool operator <=(Angle left, Angle right)
    {
        return left.radians <= right.radians;
    }

    public static bool operator >=(Angle left, Angle right)
    {
        return left.radians >= right.radians;
    }

    public static Angle operator +(Angle value)
    {
        return value;
    }

    public static Angle operator -(Angle value)
    {
        return new Angle(-value.radians, AngleUnit.Radians);
    }

    public static Angle operator +(Angle left, Angle right)
    {
        return new Angle(left.radians + right.radians, AngleUnit.Radians);
    }

    public static Angle operator -(Angle left, Angle right)
    {
        return new Angle(left.radians - right.radians, AngleUnit.Radians);
    }

    public static Angle operator *(Angle left, Angle right)
    {
        return new Angle(left.radians * right.radians, AngleUnit.Radians);
    }

    public static Angle operator /(Angle left, Angle right)
    {
        return new Angle(left.radians / right.radians, AngleUnit.Radians);
    }

    /// <summary>
    /// A null argument returns 1, so null sorts before every angle, and a non-Angle object raises
    /// ArgumentException. If either value is NaN, both comparisons fail and the result is 0.
    /// </summary>
    public int CompareTo(Object value)
    {
        if (value == null)
            return 1;

        if (!(value is Angle))
            throw new ArgumentException(StringTable.lha(873905051), StringTable.lha(873905149));

        float angle = ((Angle)value).radians;

        if (radians > angle)
            return 1;
        if (radians < angle)
            return -1;
        return 0;
    }

    public int CompareTo(Angle value)
    {
        if (radians > value.radians)
            return 1;
        if (radians < value.radians)
            return -1;
        return 0;
    }

    public bool Equals(Angle obj)
    {
        return this == obj;
    }

    /// <summary>
    /// The degree value is formatted first, and that text is then passed to string.Format as its
    /// format string. It comes back unchanged unless it contains braces.
    /// </summary>
    public override string ToString()
    {
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, MathHelpers.RadiansToDegrees(radians).ToString(StringTable.lha(873905128)));
    }

    public string FormatWith(string format)
    {
        if (format == null)
            return ToString();
        return string.Format(System.Globalization.CultureInfo.CurrentCulture, StringTable.lha(873905108), MathHelpers.RadiansToDegrees(radians).ToString(format, System.Globalization.CultureInfo.CurrentCulture));
    }

    public string FormatWithProvider(IFormatProvider provider)
    {
        return string.Format(provider, MathHelpers.RadiansToDegrees(radians).ToString(StringTable.lha(873905128)));
    }

    /// <summary>
    /// A null format falls back to FormatWithProvider. Otherwise the provider governs only the
    /// outer composite format, while the number itself is formatted with the current culture.
    /// </summary>
    public string ToString(string format, IFormatProvider provider)
    {
        if (format == null)
            return FormatWithProvider(provider);
        return string.Format(provider, StringTable.lha(873905108), MathHelpers.RadiansToDegrees(radians).ToString(format, System.Globalization.CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Returns the float's bit pattern through the overlaid int, so equal bit patterns hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return bits;
    }

    /// <summary>
    /// Any non-Angle object, null included, compares unequal.
    /// </summary>
    public override bool Equals(Object obj)
    {
        return (obj is Angle ? this == ((Angle)obj) : false);
    }
}
