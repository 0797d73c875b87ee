using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Globalization;

/// <summary>
/// A 16-bit representation of a floating point value.
/// </summary>
internal struct HalfFloat
{
    #region Members
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ushort bits;
    #endregion

    /// <summary>
    /// Values are stored as raw bits; conversions go through apz in both directions.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly float Epsilon = 0.0004887581f;

    /// <summary>
    /// 0x7bff, or 65504 decimal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly float MaxValue = 65504f;

    /// <summary>
    /// 0x0 000001 000000000 (0x400), or ~0.00006103515625 decimal.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly float MinNormal = 6.103516e-05f;

    #region Constructors
    /// <summary>
    /// Initializes a new instance of <see cref="HalfFloat"/>.
    /// </summary>
    /// <param name="value">The initial value of the new instance of <see cref="HalfFloat"/>.</param>
    public HalfFloat(float value)
    {
        // Conversion from float may lose precision; values beyond MaxValue cannot be held exactly.
        this.bits = apz.pal(value);
    }
    /// <summary>
    /// Initializes a new instance of <see cref="HalfFloat"/>.
    /// </summary>
    /// <param name="packedValue">The initial packed 16-bit integer value of this instance.</param>
    public HalfFloat(ushort packedValue)
    {
        this.bits = packedValue;
    }
    #endregion
    #region Properties
    /// <summary>
    /// The packed 16-bit integer representation of a floating point value. 
    /// </summary>
    public ushort GetBits(){
        return this.bits;
    }
    public void SetBits(ushort value){
        this.bits = value;
    }
    #endregion
    #region Methods
    /// <summary>
    /// Expands the entire array of <see cref="HalfFloat"/> values to their equivalent 32-bit floating point values.
    /// </summary>
    /// <param name="values">An array of 16-bit floating point values.</param>
    /// <returns>The expanded array of 32-bit floating point values.</returns>
    public static float[] ToFloatArray(HalfFloat[] values)
    {
        float[] result = new float[values.Length];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = apz.pak(values[i].GetBits()); 
        }
        return result;
    }
    /// <summary>
    /// Packs an entire array of floating point values to their equivalent <see cref="HalfFloat"/> values.
    /// </summary>
    /// <param name="values">An array of 32-bit floating point values.</param>
    /// <returns>The packed array of <see cref="HalfFloat"/> values.</returns>
    public static HalfFloat[] FromFloatArray(float[] values)
    {
        HalfFloat[] vals = new HalfFloat[values.Length];
        for (int i = 0; i < vals.Length; i++)
        {
            vals[i] = new HalfFloat(values[i]);
        }
        return vals;
    }
    #endregion
    #region Operators
    /// <summary>
    /// Implicit conversions make each assignment a lossy round trip.
    /// </summary>
    public static implicit operator HalfFloat(float value)
    {
        return new HalfFloat(value);
    }
    public static implicit operator float(HalfFloat value)
    {
        return apz.pak(value.bits);
    }
    /// <summary>
    /// Equality compares bits, so two encodings of zero differ and a NaN equals itself when bits
    /// match.
    /// </summary>
    public static bool operator ==(HalfFloat left, HalfFloat right)
    {
        return left.bits == right.bits;
    }
    public static bool operator !=(HalfFloat left, HalfFloat right)
    {
        return left.bits != right.bits;
    }
    #endregion
    /// <summary>
    /// Returns a <see cref="String"/> representation of the value of this <see cref="HalfFloat"/>.
    /// </summary>
    /// <returns><see cref="String"/> representation of this <see cref="HalfFloat"/>.</returns>
    public override string ToString()
    {
        // Uses the current culture, so output differs between locales.
        return ((float)this).ToString(CultureInfo.CurrentCulture);
    }
    public override int GetHashCode()
    {
        unchecked
        {
            ushort value = this.bits;
            // Mixes the 16 bits; for 2 this gives 3 XOR 2, which is 1.
            return ((value * 3) >> 1) ^ value;
        }
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool AreBitsEqual(ref HalfFloat left, ref HalfFloat right)
    {
        return left.bits == right.bits;
    }
    public bool AreBitsEqual(HalfFloat other)
    {
        return other.bits == this.bits;
    }
    public override bool Equals(object obj)
    {
        if (!(obj is HalfFloat))
        {
            return false;
        }
        return this.AreBitsEqual((HalfFloat)obj);
    }
}
