using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

/// <summary>
/// Represents a four-dimensional vector with Half as components.
/// </summary>
internal struct Vector4Value : IEquatable<Vector4Value>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat X;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat Y;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat Z;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public HalfFloat W;
	#region Constructors
	/// <summary>
	/// Constructs a new vector.
	/// </summary>
	/// <param name="x">The x component of the vector.</param>
	/// <param name="y">The y component of the vector.</param>
	/// <param name="z">The z component of the vector.</param>
	/// <param name="w">The w component of the vector.</param>
	public Vector4Value(HalfFloat x, HalfFloat y, HalfFloat z, HalfFloat w)
	{
		X = x;
		Y = y;
		Z = z;
		W = w;
	}

	/// <summary>
	/// Constructs a new vector from single-precision components.
	/// </summary>
	/// <param name="x">The x component of the vector.</param>
	/// <param name="y">The y component of the vector.</param>
	/// <param name="z">The z component of the vector.</param>
	/// <param name="w">The w component of the vector.</param>
	public Vector4Value(float x, float y, float z, float w)
	{
		X = new HalfFloat(x);
		Y = new HalfFloat(y);
		Z = new HalfFloat(z);
		W = new HalfFloat(w);
	}

	/// <summary>
	/// Each ushort is passed to the HalfFloat ushort constructor rather than being widened through
	/// the float overload.
	/// </summary>
	public Vector4Value(ushort x, ushort y, ushort z, ushort w)
	{
		X = new HalfFloat(x);
		Y = new HalfFloat(y);
		Z = new HalfFloat(z);
		W = new HalfFloat(w);
	}

	/// <summary>
	/// Constructs a new vector with all components set to the same value.
	/// </summary>
	/// <param name="value">The value of every component.</param>
	public Vector4Value(HalfFloat value)
	{
		X = value;
		Y = value;
		Z = value;
		W = value;
	}
    #endregion
	/// <summary>
	/// Converts a four-component single-precision vector to a vector with Half components.
	/// </summary>
	public static implicit operator Vector4Value(FloatArrayBuffer g)
	{
		// Each float is narrowed to half precision, so values beyond the half range or needing
		// more precision do not survive a round trip.
		return new Vector4Value(g.dje_zP8MFKSSY_ejd, g.dje_z39QLZFY4_ejd, g.dje_zJM9UTCX6_ejd, g.dje_z883H79R3_ejd);
	}

	/// <summary>
	/// Converts the vector to a four-component single-precision vector.
	/// </summary>
	public static implicit operator FloatArrayBuffer(Vector4Value g)
	{
		// Widening half to float is exact, so converting a vector to float and back returns the
		// same components.
		return new FloatArrayBuffer((float)g.X, (float)g.Y, (float)g.Z, (float)g.W);
	}

    /// <summary>
    /// Converts a three-component single-precision vector to a vector with Half components; W is zero.
    /// </summary>
    public static explicit operator Vector4Value(FloatVector3 g)
    {
        // The literal 0 resolves to the float constructor together with the float components; W
        // becomes a half-precision zero.
        return new Vector4Value(g.dje_zP8MFKSSY_ejd, g.dje_z39QLZFY4_ejd, g.dje_zJM9UTCX6_ejd, 0);
    }

    /// <summary>
    /// Converts the vector to a three-component single-precision vector, dropping W.
    /// </summary>
    public static explicit operator FloatVector3(Vector4Value g)
    {
        return new FloatVector3((float)g.X, (float)g.Y, (float)g.Z);
    }

    /// <summary>
    /// Converts a two-component single-precision vector to a vector with Half components; Z and W are zero.
    /// </summary>
    public static explicit operator Vector4Value(Float4Block g)
    {
        // Float4Block carries two components here despite its name; Z and W are set to zero.
        return new Vector4Value(g.dje_zP8MFKSSY_ejd, g.dje_z39QLZFY4_ejd, 0, 0);
    }

    /// <summary>
    /// Converts the vector to a two-component single-precision vector, dropping Z and W.
    /// </summary>
    public static explicit operator Float4Block(Vector4Value g)
    {
        return new Float4Block((float)g.X, (float)g.Y);
    }

    #region Operators (comparison)
    /// <summary>
    /// Compares two four-dimensional vectors for equality.
    /// </summary>
    /// <param name="a">The first vector.</param>
    /// <param name="b">The second vector.</param>
    /// <returns>True if the vectors are equal; False otherwise.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(Vector4Value a, Vector4Value b)
	{
			return AreEqual(ref a, ref b);
	}

	/// <summary>
	/// Compares two four-dimensional vectors for inequality.
	/// </summary>
	/// <param name="a">The first vector.</param>
	/// <param name="b">The second vector.</param>
	/// <returns>True if the vectors are not equal; False if they are equal.</returns>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(Vector4Value a, Vector4Value b)
	{
		return !(AreEqual(ref a, ref b));
	}
	#endregion

    public override int GetHashCode()
    {
        // 397 is an odd multiplier that mixes the components, so vectors holding the same values
        // in a different order usually hash differently.
        return ((X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode()) * 397 ^ W.GetHashCode();
	}


	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool AreEqual(ref Vector4Value a, ref Vector4Value b)
	{
		// Compares component by component with HalfFloat's == operator, so whatever that operator
		// does with NaN or signed zero applies here as well.
		return a.X == b.X &&
			a.Y == b.Y &&
			a.Z == b.Z &&
			a.W == b.W;
	}

	public bool Equals(Vector4Value b)
	{
		return X == b.X && Y == b.Y && Z == b.Z && W == b.W;
	}

	public override bool Equals(object h)
	{
		// A boxed value of any other type, null included, is never equal to this vector.
		if (!(h is Vector4Value))
			return false;

		return Equals((Vector4Value)h);
	}
}
