using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

/// <summary>
/// Floating point value representing an angle.
/// </summary>
/// <remarks>
/// The class will convert from any type of angle and return the requested type of angle.
/// </remarks>
[StructLayout(LayoutKind.Explicit)]
internal struct Angle : IComparable, IComparable<Angle>, IEquatable<Angle>, IFormattable
{
    /// <summary>
    /// Angle in radians.
    /// </summary>
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float angle;

    /// <summary>
    /// Bit pattern of the angle.
    /// </summary>
    [FieldOffset(0)]
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int padding;

    /// <summary>
    /// Constructor for a <see cref="Angle"/> object.
    /// </summary>
    /// <param name="angle">Angular value.</param>
    /// <param name="angleType">Type of angular value provided.</param>
    public Angle(float angle, AngleUnit angleType)
    {
        // The float and the int share the same four bytes. A struct constructor must assign both.
        // padding goes first because each branch below overwrites those bytes with the radian
        // value.
        this.padding = 0;

        switch (angleType)
        {
            case AngleUnit.Turn:
                this.angle = FloatMath.TurnsToRadians(angle);
                break;

            case AngleUnit.Degree:
                this.angle = FloatMath.DegreesToRadians(angle);
                break;

            case AngleUnit.Radian:
                this.angle = angle;
                break;

            case AngleUnit.Gradian:
                this.angle = FloatMath.GradiansToRadians(angle);
                break;

            // An unknown unit yields zero radians rather than an exception.
            default:
                this.angle = 0;
                break;
        }
    }

    /// <summary>
    /// Constructor for a <see cref="Angle"/> object.
    /// </summary>
    /// <param name="numerator">Numerator of fraction of the angle.</param>
    /// <param name="denominator">Denominator of fraction of the angle.</param>
    /// <remarks>
    /// The value of the angle is defined by numerator/denominator.
    /// </remarks>
    public Angle(float numerator, float denominator)
    {
        this.padding = 0;
        // The quotient is taken as radians. A zero denominator gives infinity or NaN, not an
        // exception. Example: (1, 2) gives 0.5 rad.
        this.angle = numerator / denominator;
    }

    #region Public methods

    #region RadianNormalization

    /// <summary>
    /// Converts angle to be withing the range of [-PI, +PI] radians.
    /// </summary>
    public void NormalizeSigned()
    {
        // IEEERemainder rounds the quotient to the nearest integer, so the result already lies
        // within [-π, π]. Example: 4 rad becomes 4 - 2π ≈ -2.283.
        float normalized = (float)Math.IEEERemainder(
            (double)this.angle,
            (double)(float)(2.0 * Math.PI));

        // The remainder can land exactly on -π. That case moves to +π, so the final range is (-π,
        // π].
        if (normalized <= -(float)Math.PI)
        {
            normalized += (float)(2.0 * Math.PI);
        }
        else if (normalized > (float)Math.PI)
        {
            normalized -= (float)(2.0 * Math.PI);
        }

        this.angle = normalized;
    }

    /// <summary>
    /// Converts angle to be withing the range of [0, 2PI) radians.
    /// </summary>
    public void NormalizeUnsigned()
    {
        // The % operator keeps the sign of the dividend, so negative inputs need one shift up.
        // Example: -1 rad gives -1 + 2π ≈ 5.283.
        float phase = this.angle % (float)(2.0 * Math.PI);

        if (phase < 0)
        {
            phase += (float)(2.0 * Math.PI);
        }

        this.angle = phase;
    }

    #endregion RadianNormalization

    #region Radian

    /// <summary>
    /// Returns an angle in Gradians.
    /// </summary>
    /// <returns>Angle in Gradians.</returns>
    public float GetGradians()
    {
        return FloatMath.RadiansToGradians(this.angle);
    }

    /// <summary>
    /// Sets an angle in Gradians.
    /// </summary>
    /// <param name="angle">Angle in Gradians.</param>
    public void SetGradians(float angle)
    {
        this.angle = FloatMath.GradiansToRadians(angle);
    }

    /// <summary>
    /// Returns an angle in Degrees.
    /// </summary>
    /// <returns>Angle in Degrees.</returns>
    public float GetDegrees()
    {
        return FloatMath.RadiansToDegrees(this.angle);
    }

    /// <summary>
    /// Sets an angle in Degrees.
    /// </summary>
    /// <param name="angle">Angle in Degrees.</param>
    public void SetDegrees(float angle)
    {
        this.angle = FloatMath.DegreesToRadians(angle);
    }

    /// <summary>
    /// Returns the minutes part of the angle in degrees.
    /// </summary>
    /// <returns>Minutes.</returns>
    public float GetMinutes()
    {
        float degrees = this.GetDegrees();

        // Negative angles truncate toward zero, so the minutes keep the angle's sign. Example:
        // 30.5° gives 30, and -30.5° gives -30.
        if (degrees < 0)
        {
            float ceil = (float)Math.Ceiling(degrees);
            return (degrees - ceil) * 60;
        }

        float floor = (float)Math.Floor(degrees);
        return (degrees - floor) * 60;
    }

    /// <summary>
    /// Sets the minutes part of the angle in degrees.
    /// </summary>
    /// <param name="angle">Minutes.</param>
    public void SetMinutes(float angle)
    {
        float degrees = this.GetDegrees();

        // Whole degrees are kept and the fraction is replaced by angle/60; seconds are dropped.
        // Example: 30.75° set to 15 minutes becomes 30.25°. Floor rounds negative angles down, so
        // -30.5° keeps -31 as its whole part.
        float floorAngle = (float)Math.Floor(degrees);

        floorAngle += angle / 60;

        this.angle = FloatMath.DegreesToRadians(floorAngle);
    }

    /// <summary>
    /// Returns the second minutes.
    /// </summary>
    /// <returns>Second minutes.</returns>
    public float GetSeconds()
    {
        float seconds = this.GetDegrees();

        float floor;
        float sec;
        // The same truncation happens twice: first for minutes, then for the seconds of the
        // remaining fraction. Example: 30.51° gives 30.6 minutes and about 36 seconds.
        if (seconds < 0)
        {
            float ceil = (float)Math.Ceiling(seconds);
            sec = (seconds - ceil) * 60;

            float ceilSec = (float)Math.Ceiling(sec);
            return (sec - ceilSec) * 60;
        }
        else
        {
            floor = (float)Math.Floor(seconds);
            sec = (seconds - floor) * 60;

            float floorSec = (float)Math.Floor(sec);
            return (sec - floorSec) * 60;
        }
    }

    /// <summary>
    /// Sets the second minutes.
    /// </summary>
    /// <param name="angle">Second minutes.</param>
    public void SetSeconds(float angle)
    {
        float minutes = this.GetDegrees();

        // Whole degrees and whole minutes are kept, and only the seconds are replaced. Example:
        // 30.51° set to 0 seconds becomes 30 + 30/60 = 30.5°.
        float floorAngle = (float)Math.Floor(minutes);

        float sec = (minutes - floorAngle) * 60;

        float floorSec = (float)Math.Floor(sec);

        floorSec += angle / 60;

        floorAngle += floorSec / 60;

        this.angle = FloatMath.DegreesToRadians(floorAngle);
    }

    /// <summary>
    /// Returns an angle in Radians.
    /// </summary>
    /// <returns>Angle in Radians.</returns>
    public float GetRadians()
    {
        return this.angle;
    }

    /// <summary>
    /// Sets an angle in Radians.
    /// </summary>
    /// <param name="angle">Angle in Radians.</param>
    public void SetRadians(float angle)
    {
        this.angle = angle;
    }

    /// <summary>
    /// Returns an angle in Milliradians.
    /// </summary>
    /// <returns>Angle in Milliradians.</returns>
    public float GetMilliradians()
    {
        // One radian is 1000 milliradians. Dividing by 0.001f can differ in the last bit from
        // multiplying by 1000.
        return this.angle / 0.001f;
    }

    /// <summary>
    /// Sets an angle in Milliradians.
    /// </summary>
    /// <param name="angle">Angle in Milliradians.</param>
    public void SetMilliradians(float angle)
    {
        this.angle = angle * 0.001f;
    }

    /// <summary>
    /// Returns an angle in revolutions.
    /// </summary>
    /// <returns>Angle in revolutions.</returns>
    public float GetRevolutions()
    {
        return FloatMath.RadiansToTurns(this.angle);
    }

    /// <summary>
    /// Sets an angle in revolutions.
    /// </summary>
    /// <param name="angle">Angle in revolutions.</param>
    public void SetRevolutions(float angle)
    {
        this.angle = FloatMath.TurnsToRadians(angle);
    }

    #endregion Radian

    #region Quadrant

    /// <summary>
    /// Checks if the angle is a right angle.
    /// </summary>
    /// <returns><c>True</c>, if the right angle was found, otherwise <c>False</c>.</returns>
    public bool IsRightAngle()
    {
        // This is an exact float comparison against π/2 rounded to float, with no tolerance and no
        // normalization. 5π/2, or a computed 90°, may not match.
        return this.angle == (float)(Math.PI / 2.0);
    }

    /// <summary>
    /// Checks if the angle is a straight angle.
    /// </summary>
    /// <returns><c>True</c>, if the straight was found, otherwise <c>False</c>.</returns>
    public bool IsStraight()
    {
        return this.angle == (float)Math.PI;
    }

    /// <summary>
    /// Checks if the angle is a full angle.
    /// </summary>
    /// <returns><c>True</c>, if the full angle was found, otherwise <c>False</c>.</returns>
    public bool IsFullTurn()
    {
        return this.angle == (float)(Math.PI * 2.0);
    }

    /// <summary>
    /// Checks if the normalized angle is not a right angle.
    /// </summary>
    /// <returns><c>True</c>, if the angle is not a right angle, otherwise <c>False</c>.</returns>
    public bool IsNotRightAngle()
    {
        // Unlike IsRightAngle, this normalizes to [0, 2π) first, so values a full turn away are
        // compared too, still exactly.
        return !(Angle.NormalizedUnsigned(this).angle == (float)(Math.PI / 2.0));
    }

    /// <summary>
    /// Checks if the angle is located in quadrant I.
    /// </summary>
    /// <returns><c>True</c>, if the angle is in quadrant I, otherwise <c>False</c>.</returns>
    public bool IsAcute()
    {
        // Strict bounds on the raw value: zero and π/2 are excluded, and angles outside one turn
        // are not wrapped.
        return (this.angle > 0) && (this.angle < (float)(Math.PI / 2.0));
    }

    /// <summary>
    /// Checks if the angle is located in quadrant II.
    /// </summary>
    /// <returns><c>True</c>, if the angle is in quadrant II, otherwise <c>False</c>.</returns>
    public bool IsObtuse()
    {
        return this.angle > (float)(Math.PI / 2.0) && this.angle < (float)(Math.PI);
    }

    /// <summary>
    /// Checks if the angle lies between a straight and a full angle.
    /// </summary>
    /// <returns><c>True</c>, if the angle is reflex, otherwise <c>False</c>.</returns>
    public bool IsReflex()
    {
        return this.angle > (float)(Math.PI) && this.angle < (float)(Math.PI * 2.0);
    }

    /// <summary>
    /// Returns the complementary of the angle.
    /// </summary>
    /// <returns>Complementary.</returns>
    public Angle Complement()
    {
        // No normalization is applied, so the result can be negative. Example: the complement of π
        // is -π/2.
        return new Angle((float)(Math.PI / 2.0) - this.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Returns the supplementary of the angle.
    /// </summary>
    /// <returns>Supplementary.</returns>
    public Angle Supplement()
    {
        // No normalization is applied. Example: the supplement of 2π is -π.
        return new Angle((float)Math.PI - this.angle, AngleUnit.Radian);
    }

    #endregion Quadrant

    #endregion Public methods

    #region Operators & Properties

    #region Public operators

    /// <summary>
    /// Returns a copy of the angle normalized to [-PI, +PI] radians.
    /// </summary>
    /// <param name="value">Angle to normalize.</param>
    /// <returns>Normalized angle.</returns>
    public static Angle NormalizedSigned(Angle value)
    {
        value.NormalizeSigned();
        return value;
    }

    /// <summary>
    /// Returns a copy of the angle normalized to [0, 2PI) radians.
    /// </summary>
    /// <param name="value">Angle to normalize.</param>
    /// <returns>Normalized angle.</returns>
    public static Angle NormalizedUnsigned(Angle value)
    {
        value.NormalizeUnsigned();
        return value;
    }

    /// <summary>
    /// Compares an angle with another to detect previous angles.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns the minimum between two angles.</returns>
    public static Angle Min(Angle left, Angle right)
    {
        // Ties and NaN operands return right, since both comparisons are false then.
        if (left.angle < right.angle)
        {
            return left;
        }
        else
        {
            return right;
        }
    }

    /// <summary>
    /// Compares an angle with another to detect angles later.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns the maximum between two angles.</returns>
    public static Angle Max(Angle left, Angle right)
    {
        // Ties and NaN operands return right.
        if (left.angle > right.angle)
        {
            return left;
        }
        else
        {
            return right;
        }
    }

    /// <summary>
    /// Sum method.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to add.</param>
    /// <returns>Sum of angles.</returns>
    public static Angle Add(Angle left, Angle right)
    {
        return new Angle(left.angle + right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Sub method.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to sub.</param>
    /// <returns>Subtraction of angles.</returns>
    public static Angle Subtract(Angle left, Angle right)
    {
        return new Angle(left.angle - right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Multiplication of two angles.
    /// </summary>
    /// <param name="left">First multiplier.</param>
    /// <param name="right">Second multiplier.</param>
    /// <returns>Returns a new angle that contains the multiplication.</returns>
    public static Angle Multiply(Angle left, Angle right)
    {
        // Multiplies the radian values directly. Example: 2 rad times 3 rad gives 6 rad.
        return new Angle(left.angle * right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Division of two angles.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to divide.</param>
    /// <returns>Returns a new angle.</returns>
    public static Angle Divide(Angle left, Angle right)
    {
        // Dividing by a zero angle yields infinity or NaN rather than an exception.
        return new Angle(left.angle / right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Returns an angle of zero radians.
    /// </summary>
    public static Angle Zero()
    {
        return new Angle(0.0f, AngleUnit.Radian);
    }

    /// <summary>
    /// Returns a right angle of 90 degrees in radians.
    /// </summary>
    public static Angle RightAngle()
    {
        return new Angle((float)(Math.PI / 2.0), AngleUnit.Radian);
    }

    /// <summary>
    /// Returns a straight angle of 180 degrees in radians.
    /// </summary>
    public static Angle Straight()
    {
        return new Angle((float)Math.PI, AngleUnit.Radian);
    }

    /// <summary>
    /// Returns a full angle of 360 degrees in radians.
    /// </summary>
    public static Angle FullTurn()
    {
        return new Angle((float)(Math.PI * 2.0), AngleUnit.Radian);
    }

    /// <summary>
    /// Checks is two angles are equal.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c> if the angles are equal, otherwise it returns <c>False</c>.</returns>
    public static bool operator ==(Angle left, Angle right)
    {
        // Plain float equality: NaN never equals itself, and 0 equals -0.
        return left.angle == right.angle;
    }

    /// <summary>
    /// Checks is two angles are not equal.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c> if the angles are not equal, otherwise it returns <c>False</c>.</returns>
    public static bool operator !=(Angle left, Angle right)
    {
        return left.angle != right.angle;
    }

    /// <summary>
    /// Compares two angles to check if the current angle is smaller than the angle to compare.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c> if the current angle is smaller.</returns>
    public static bool operator <(Angle left, Angle right)
    {
        return left.angle < right.angle;
    }

    /// <summary>
    /// Compares two angles to check if the current angle is bigger than the angle to compare.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c> if the current angle is bigger.</returns>
    public static bool operator >(Angle left, Angle right)
    {
        return left.angle > right.angle;
    }

    /// <summary>
    /// Compares two angles to check if the current angle is smaller or equal to the angle to compare.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c>, if the current angle is smaller or equal.</returns>
    public static bool operator <=(Angle left, Angle right)
    {
        return left.angle <= right.angle;
    }

    /// <summary>
    /// Compares two angles to check if the current angle is bigger or equal to the angle to compare.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to compare.</param>
    /// <returns>Returns <c>True</c>, if the current angle is bigger or equal.</returns>
    public static bool operator >=(Angle left, Angle right)
    {
        return left.angle >= right.angle;
    }

    /// <summary>
    /// Positive version of angle.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <returns>A copy of the angle.</returns>
    public static Angle operator +(Angle left)
    {
        // Angle is a struct, so returning the parameter already yields a copy.
        return left;
    }

    /// <summary>
    /// Negative version of angle.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <returns>Negative version of the current angle.</returns>
    public static Angle operator -(Angle left)
    {
        return new Angle(-left.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Sum method.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to add.</param>
    /// <returns>Sum of angles.</returns>
    public static Angle operator +(Angle left, Angle right)
    {
        return new Angle(left.angle + right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Sub method.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to sub.</param>
    /// <returns>Subtraction of angles.</returns>
    public static Angle operator -(Angle left, Angle right)
    {
        return new Angle(left.angle - right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Multiplication of two angles.
    /// </summary>
    /// <param name="left">First multiplier.</param>
    /// <param name="right">Second multiplier.</param>
    /// <returns>Returns a new angle that contains the multiplication.</returns>
    public static Angle operator *(Angle left, Angle right)
    {
        return new Angle(left.angle * right.angle, AngleUnit.Radian);
    }

    /// <summary>
    /// Division of two angles.
    /// </summary>
    /// <param name="left">Current angle.</param>
    /// <param name="right">Angle to divide.</param>
    /// <returns>Returns a new angle.</returns>
    public static Angle operator /(Angle left, Angle right)
    {
        return new Angle(left.angle / right.angle, AngleUnit.Radian);
    }

    #endregion Public Operators

    #region IComparable

    /// <summary>
    /// Compares this instance to a specified object and returns
    /// an indication of their relative values.
    /// </summary>
    /// <param name="value">An object to compare, or a <c>null</c> reference.</param>
    /// <returns>
    /// A signed <see cref="int"/> number, where:
    /// <list type="table">
    /// <listheader>
    /// <term>Value</term>
    /// <description>Description</description>
    /// </listheader>
    /// <item>
    /// <term>Negative integer</term>
    /// <description>This instance is less than value.</description>
    /// </item>
    /// <item>
    /// <term>Zero</term>
    /// <description>This instance is equal to value.</description>
    /// </item>
    /// <item>
    /// <term>Positive integer</term>
    /// <description>
    /// This instance is greater than value, or value is <c>null</c>.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public int CompareTo(object value)
    {
        if (value == null)
        {
            // Null sorts before every angle.
            return 1;
        }

        if (!(value is Angle))
        {
            throw new ArgumentException(
                ResourceStrings.GetString(984713435),
                ResourceStrings.GetString(984713457));
        }

        float angle = ((Angle)value).angle;

        // If either value is NaN, neither test holds and the result is 0.
        if (this.angle > angle)
        {
            return 1;
        }

        if (this.angle < angle)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Compares this instance to another angle and
    /// returns an indication of their relative values.
    /// </summary>
    /// <param name="value">An angle to compare.</param>
    /// <returns>
    /// A signed number indicating the relative values of this instance and <c>value</c>.
    /// <list type="table">
    /// <listheader>
    /// <term>Value</term>
    /// <description>Description</description>
    /// </listheader>
    /// <item>
    /// <term>Negative integer</term>
    /// <description>This instance is less than value.</description>
    /// </item>
    /// <item>
    /// <term>Zero</term>
    /// <description>This instance is equal to value.</description>
    /// </item>
    /// <item>
    /// <term>Positive integer</term>
    /// <description>
    /// This instance is greater than value.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public int CompareTo(Angle value)
    {
        if (this.angle > value.angle)
        {
            return 1;
        }

        if (this.angle < value.angle)
        {
            return -1;
        }

        return 0;
    }

    #endregion IComparable

    #region IEquatable members

    /// <summary>
    /// Returns whether <c>this</c> <see cref="Angle"/>
    /// is equal to a specified <see cref="Angle"/>
    /// </summary>
    /// <param name="value">The <see cref="Angle"/> to compare to.</param>
    /// <returns>
    /// <c>True</c> if these two values refer to the same number, <c>false</c> if they do not.
    /// </returns>
    public bool Equals(Angle value)
    {
        // Uses the same float comparison as ==.
        return this == value;
    }

    #endregion IEquatable members

    #region IFormattable members

    /// <summary>
    /// Returns a string representation of the current instance.
    /// </summary>
    /// <returns>Returns a Degrees value.</returns>
    public override string ToString()
    {
        // The text is always in degrees, whatever unit the angle was built from.
        return string.Format(
               CultureInfo.CurrentCulture,
               this.GetDegrees().ToString(ResourceStrings.GetString(984713450)));
    }

    /// <summary>
    /// Returns a string representation of a specified object.
    /// </summary>
    /// <param name="format">The format to use.</param>
    /// <returns>Returns a Degrees value.</returns>
    public string FormatWithPattern(string format)
    {
        if (format == null)
        {
            return this.ToString();
        }

        return string.Format(
               CultureInfo.CurrentCulture,
               ResourceStrings.GetString(984713374),
               this.GetDegrees().ToString(format, CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// Returns a string representation of the current object.
    /// </summary>
    /// <returns>Returns a Degrees value.</returns>
    public string FormatWithProvider(IFormatProvider provider)
    {
        return string.Format(
               provider,
               this.GetDegrees().ToString(ResourceStrings.GetString(984713450)));
    }

    /// <summary>
    /// Returns a string representation of a specified object.
    /// </summary>
    /// <param name="format">The format to use.</param>
    /// <param name="provider">An object that specifies culture-specific formatting information or <c>null</c>.</param>
    /// <returns>Returns a Degrees value.</returns>
    public string ToString(string format, IFormatProvider provider)
    {
        if (format == null)
        {
            return this.FormatWithProvider(provider);
        }

        // The provider applies only to the outer format. The number itself is formatted with the
        // current culture.
        return string.Format(
               provider,
               ResourceStrings.GetString(984713374),
               this.GetDegrees().ToString(format, CultureInfo.CurrentCulture));
    }

    #endregion IFormattable members

    /// <summary>
    /// Returns the bit pattern of the angle as hash code.
    /// </summary>
    /// <returns>
    /// Bit pattern of the angle.
    /// </returns>
    public override int GetHashCode()
    {
        // padding overlays angle, so this returns the float's bit pattern.
        return this.padding;
    }

    /// <summary>
    /// Returns whether <c>this</c> <see cref="Angle"/>
    /// is equal to a specified <see cref="Angle"/>
    /// </summary>
    /// <param name="o">The <see cref="Angle"/> to compare to.</param>
    /// <returns>
    /// <c>True</c> if the objects refer to the same number, <c>false</c> if they do not.
    /// </returns>
    public override bool Equals(object o)
    {
        // Null, or any object of another type, is never equal.
        return (o is Angle) ? (this == (Angle)o) : false;
    }

    #endregion Operators & Properties
}
