using System;
using System.Runtime.InteropServices;

/// <summary>Three-component 32-bit integer vector.</summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct IntVector3 : IEquatable<IntVector3>, IFormattable
{
	/// <summary>Size of the <see cref="IntVector3"/> type, in bytes.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly int SizeInBytes = Marshal.SizeOf(typeof(IntVector3));

	/// <summary>A <see cref="IntVector3"/> with all of its components set to zero.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntVector3 Zero = new IntVector3();

	/// <summary>The X unit <see cref="IntVector3"/> (1, 0, 0).</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntVector3 UnitX = new IntVector3(1, 0, 0);

	/// <summary>The Y unit <see cref="IntVector3"/> (0, 1, 0).</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntVector3 UnitY = new IntVector3(0, 1, 0);

	/// <summary>The Z unit <see cref="IntVector3"/> (0, 0, 1).</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntVector3 UnitZ = new IntVector3(0, 0, 1);

	/// <summary>An <see cref="IntVector3"/> with all components set to one (1, 1, 1).</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public static readonly IntVector3 One = new IntVector3(1, 1, 1);

	/// <summary>The X component of the vector.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Int32 X;

	/// <summary>The Y component of the vector.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Int32 Y;

	/// <summary>The Z component of the vector.</summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public Int32 Z;

	/// <summary>
	/// Initializes a new instance of the <see cref="IntVector3"/> struct. 
	/// </summary>
	/// <param name="value">Initial value that will be assigned to all components.</param>
	public IntVector3(Int32 value)
	{
		// Every component gets the same value, so new IntVector3(0) equals Zero and new
		// IntVector3(1) equals One.
		X = value;
		Y = value;
		Z = value;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="IntVector3"/> struct. 
	/// </summary>
	/// <param name="x">Initial value for the X component of the vector.</param>
	/// <param name="y">Initial value for the Y component of the vector.</param>
	/// <param name="z">Initial value for the Z component of the vector.</param>
	public IntVector3(Int32 x, Int32 y, Int32 z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="IntVector3"/> struct. 
	/// </summary>
	/// <param name="values">The values to assign to the X, Y and Z components of the vector. This must be an array with three elements.</param>
	/// <exception cref="ArgumentNullException">Thrown when <paramref name="values"/> is <c>null</c>.</exception>
	/// <exception cref="ArgumentOutOfRangeException">Thrown when <paramref name="values"/> contains more or less than three elements.</exception>
	public IntVector3(Int32[] values)
	{
		// The null check runs first, so a null array raises ArgumentNullException and not a length
		// error.
		if (values == null) throw new ArgumentNullException(ResourceStrings.GetString(984716807));
		// Exactly three elements are required. Both shorter and longer arrays throw, rather than
		// being truncated or padded.
		if (values.Length != 3) throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984716856), ResourceStrings.GetString(984716845));

		// Index 0 maps to X, 1 to Y and 2 to Z. This is the same order as the indexer and ToArray,
		// so a round trip through an array keeps every component in place.
		X = values[0];
		Y = values[1];
		Z = values[2];
	}

	/// <summary>
	/// Gets or sets the component at the specified index.
	/// </summary>
	/// <value>The value of the X, Y or Z component, depending on the index.</value>
	/// <param name="index">The index of the component to access. Use 0 for the X component, 1 for the Y component and 2 for the Z component.</param>
	/// <returns>The value of the component at the specified index.</returns>
	/// <exception cref="System.ArgumentOutOfRangeException">Thrown when the <paramref name="index"/> is out of the range [0, 2].</exception>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public Int32 this[int index]
	{
		get
		{
			// Only 0, 1 and 2 are valid. Every other index, including negatives, throws
			// ArgumentOutOfRangeException.
			switch (index)
			{
				case 0: return X;
				case 1: return Y;
				case 2: return Z;
				default: throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984717037), ResourceStrings.GetString(984717030));
			}
		}
		set
		{
			// IntVector3 is a struct, so setting a component through a copy (for example, one
			// returned by a property) leaves the original unchanged.
			switch (index)
			{
				case 0: X = value; break;
				case 1: Y = value; break;
				case 2: Z = value; break;
				default: throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984716979), ResourceStrings.GetString(984717030));
			}
		}
	}

	/// <summary>Converts the <see cref="IntVector3"/> to an array of three <see cref="Int32"/> values.</summary>
	/// <returns>An array of three <see cref="Int32"/> values; namely, the X, Y, Z components, in that order.</returns>
	public Int32[] ToArray()
	{
		// A new array is allocated on every call, so writing to it never changes the vector.
		return new Int32[] { X, Y, Z };
	}

	/// <summary>Adds two <see cref="IntVector3"/>s.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to add.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to add.</param>
	/// <param name="result">When the method completes, contains the sum of the two <see cref="IntVector3"/>s.</param>
	public static void Add(ref IntVector3 left, ref IntVector3 right, out IntVector3 result)
	{
		// No overflow check is made here. Unless the build enables checked arithmetic,
		// int.MaxValue + 1 wraps to int.MinValue.
		result = new IntVector3(left.X + right.X,
							  left.Y + right.Y,
							  left.Z + right.Z);
	}

	/// <summary>Adds two <see cref="IntVector3"/>s.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to add.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to add.</param>
	/// <returns>When the method completes, contains the sum of the two <see cref="IntVector3"/>s.</returns>
	public static IntVector3 Add(IntVector3 left, IntVector3 right)
	{
		return new IntVector3(left.X + right.X,
							left.Y + right.Y,
							left.Z + right.Z);
	}

	/// <summary>Subtracts two <see cref="IntVector3"/>s.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to subtract.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to subtract.</param>
	/// <param name="result">When the method completes, contains the difference of the two <see cref="IntVector3"/>s.</param>
	public static void Subtract(ref IntVector3 left, ref IntVector3 right, out IntVector3 result)
	{
		result = new IntVector3(left.X - right.X,
							  left.Y - right.Y,
							  left.Z - right.Z);
	}

	/// <summary>Subtracts two <see cref="IntVector3"/>s.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to subtract.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to subtract.</param>
	/// <returns>When the method completes, contains the difference of the two <see cref="IntVector3"/>s.</returns>
	public static IntVector3 Subtract(IntVector3 left, IntVector3 right)
	{
		return new IntVector3(left.X - right.X,
							left.Y - right.Y,
							left.Z - right.Z);
	}

	/// <summary>Scales a <see cref="IntVector3"/> by the given value.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to scale.</param>
	/// <param name="scale">The amount by which to scale the <see cref="IntVector3"/>.</param>
	/// <param name="result">When the method completes, contains the scaled <see cref="IntVector3"/>.</param>
	public static void Multiply(ref IntVector3 value, Int32 scale, out IntVector3 result)
	{
		// Each component is multiplied by the same scalar. Overflow wraps the same way as in Add
		// unless arithmetic is checked.
		result = new IntVector3(value.X * scale,
							  value.Y * scale,
							  value.Z * scale);
	}

	/// <summary>Scales a <see cref="IntVector3"/> by the given value.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to scale.</param>
	/// <param name="scale">The amount by which to scale the <see cref="IntVector3"/>.</param>
	/// <returns>When the method completes, contains the scaled <see cref="IntVector3"/>.</returns>
	public static IntVector3 Multiply(IntVector3 value, Int32 scale)
	{
		return new IntVector3(value.X * scale,
							value.Y * scale,
							value.Z * scale);
	}

	/// <summary>Multiplies a <see cref="IntVector3"/> component-wise by another <see cref="IntVector3"/>.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to multiply.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to multiply.</param>
	/// <param name="result">When the method completes, contains the component-wise product.</param>
	public static void Scale(ref IntVector3 left, ref IntVector3 right, out IntVector3 result)
	{
		// This is a component-wise product, not a dot or cross product: (2, 3, 4) scaled by (5, 6,
		// 7) gives (10, 18, 28).
		result = new IntVector3(left.X * right.X,
							  left.Y * right.Y,
							  left.Z * right.Z);
	}

	/// <summary>Multiplies a <see cref="IntVector3"/> component-wise by another <see cref="IntVector3"/>.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to multiply.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to multiply.</param>
	/// <returns>The component-wise product.</returns>
	public static IntVector3 Scale(IntVector3 left, IntVector3 right)
	{
		return new IntVector3(left.X * right.X,
							left.Y * right.Y,
							left.Z * right.Z);
	}

	/// <summary>Divides a <see cref="IntVector3"/> by the given value.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to divide.</param>
	/// <param name="denominator">The denominator used to divide the <see cref="IntVector3"/>.</param>
	/// <param name="result">When the method completes, contains the divided <see cref="IntVector3"/>.</param>
	public static void Divide(ref IntVector3 value, Int32 denominator, out IntVector3 result)
	{
		// Integer division truncates toward zero: (7, -7, 5) / 2 gives (3, -3, 2). A zero
		// denominator throws DivideByZeroException, and int.MinValue / -1 throws
		// OverflowException.
		result = new IntVector3(value.X / denominator,
							value.Y / denominator,
							value.Z / denominator);
	}

	/// <summary>Divides a <see cref="IntVector3"/> by the given value.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to divide.</param>
	/// <param name="denominator">The denominator used to divide the <see cref="IntVector3"/>.</param>
	/// <returns>When the method completes, contains the divided <see cref="IntVector3"/>.</returns>
	public static IntVector3 Divide(IntVector3 value, Int32 denominator)
	{
		return new IntVector3(value.X / denominator,
							value.Y / denominator,
							value.Z / denominator);
	}

	/// <summary>Negates a <see cref="IntVector3"/>.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to negate.</param>
	/// <param name="result">When the method completes, contains a <see cref="IntVector3"/> facing in the opposite direction.</param>
	public static void Negate(ref IntVector3 value, out IntVector3 result)
	{
		// In an unchecked context, negating int.MinValue gives int.MinValue again, because
		// +2147483648 does not fit in Int32.
		result = new IntVector3(-value.X, -value.Y, -value.Z);
	}

	/// <summary>Negates a <see cref="IntVector3"/>.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to negate.</param>
	/// <returns>When the method completes, contains a <see cref="IntVector3"/> facing in the opposite direction.</returns>
	public static IntVector3 Negate(IntVector3 value)
	{
		return new IntVector3(-value.X, -value.Y, -value.Z);
	}

	/// <summary>Restricts a <see cref="IntVector3"/> between a min and max value.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to restrict.</param>
	/// <param name="min">The minimum value.</param>
	/// <param name="max">The maximum value.</param>
	/// <param name="result">When the method completes, contains the restricted <see cref="IntVector3"/>.</param>
	public static void Clamp(ref IntVector3 value, ref IntVector3 min, ref IntVector3 max, out IntVector3 result)
	{
		// The max bound is applied before the min bound. If min exceeds max for a component, min
		// wins: value 5, min 10, max 0 gives 0 after the first step and 10 after the second.
		Int32 x = value.X;
		x = (x > max.X) ? max.X : x;
		x = (x < min.X) ? min.X : x;

		Int32 y = value.Y;
		y = (y > max.Y) ? max.Y : y;
		y = (y < min.Y) ? min.Y : y;

		Int32 z = value.Z;
		z = (z > max.Z) ? max.Z : z;
		z = (z < min.Z) ? min.Z : z;

		result = new IntVector3(x, y, z);
	}

	/// <summary>Restricts a value to be within a specified range.</summary>
	/// <param name="value">The <see cref="IntVector3"/> to restrict.</param>
	/// <param name="min">The minimum value.</param>
	/// <param name="max">The maximum value.</param>
	/// <returns>The restricted <see cref="IntVector3"/>.</returns>
	public static IntVector3 Clamp(IntVector3 value, IntVector3 min, IntVector3 max)
	{
		IntVector3 result;
		// Delegates to the ref overload so both overloads clamp with the same order of bounds.
		Clamp(ref value, ref min, ref max, out result);
		return result;
	}

	/// <summary>Calculates the per-component maximum of two <see cref="IntVector3"/>s. 
	/// The component-wise maximum is the component-wise comparison between two <see cref="IntVector3"/> vectors that results in another <see cref="IntVector3"/> vector containing the maximum value for each component.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to compare.</param>
	/// <param name="result">When the method completes, contains an new <see cref="IntVector3"/> composed of per-component maximum.</param>
	public static void Max(ref IntVector3 left, ref IntVector3 right, out IntVector3 result)
	{
		// When the two components are equal, either one can be returned, since equal Int32 values
		// cannot be told apart.
		result.X = (left.X > right.X) ? left.X : right.X;
		result.Y = (left.Y > right.Y) ? left.Y : right.Y;
		result.Z = (left.Z > right.Z) ? left.Z : right.Z;
	}

	/// <summary>Calculates the per-component maximum of two <see cref="IntVector3"/>s.
	/// The component-wise maximum is the component-wise comparison between two <see cref="IntVector3"/> vectors that results in another <see cref="IntVector3"/> vector containing the maximum value for each component.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to compare.</param>
	/// <returns>When the method completes, contains an new <see cref="IntVector3"/> composed of per-component maximum.</returns>
	public static IntVector3 Max(IntVector3 left, IntVector3 right)
	{
		IntVector3 result;
		Max(ref left, ref right, out result);
		return result;
	}

	/// <summary>Calculates the per-component minimum of two <see cref="IntVector3"/>s. 
	/// The component-wise minimimum is the component-wise comparison between two <see cref="IntVector3"/> vectors that results in another <see cref="IntVector3"/> vector containing the minimum value for each component.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to compare.</param>
	/// <param name="result">When the method completes, contains an new <see cref="IntVector3"/> composed of per-component minimimum.</param>
	public static void Min(ref IntVector3 left, ref IntVector3 right, out IntVector3 result)
	{
		result.X = (left.X < right.X) ? left.X : right.X;
		result.Y = (left.Y < right.Y) ? left.Y : right.Y;
		result.Z = (left.Z < right.Z) ? left.Z : right.Z;
	}

	/// <summary>Calculates the per-component minimum of two <see cref="IntVector3"/>s. 
	/// The component-wise minimimum is the component-wise comparison between two <see cref="IntVector3"/> vectors that results in another <see cref="IntVector3"/> vector containing the minimum value for each component.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> to compare.</param>
	/// <returns>When the method completes, contains an new <see cref="IntVector3"/> composed of per-component minimimum.</returns>
	public static IntVector3 Min(IntVector3 left, IntVector3 right)
	{
		IntVector3 result;
		Min(ref left, ref right, out result);
		return result;
	}

	/// <summary>Adds two <see cref="IntVector3"/>s.</summary>
	public static IntVector3 operator +(IntVector3 left, IntVector3 right)
	{
		return new IntVector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
	}

	/// <summary>Returns the <see cref="IntVector3"/> unchanged.</summary>
	public static IntVector3 operator +(IntVector3 value)
	{
		// Unary plus returns a copy with the same values.
		return value;
	}

	/// <summary>Subtracts two <see cref="IntVector3"/>s.</summary>
	public static IntVector3 operator -(IntVector3 left, IntVector3 right)
	{
		return new IntVector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
	}

	/// <summary>Negates a <see cref="IntVector3"/>.</summary>
	public static IntVector3 operator -(IntVector3 value)
	{
		return new IntVector3(-value.X, -value.Y, -value.Z);
	}

	/// <summary>Scales a <see cref="IntVector3"/> by the given value.</summary>
	public static IntVector3 operator *(Int32 scale, IntVector3 value)
	{
		return new IntVector3(value.X * scale, value.Y * scale, value.Z * scale);
	}

	/// <summary>Scales a <see cref="IntVector3"/> by the given value.</summary>
	public static IntVector3 operator *(IntVector3 value, Int32 scale)
	{
		return new IntVector3(value.X * scale, value.Y * scale, value.Z * scale);
	}

	/// <summary>Divides a <see cref="IntVector3"/> by the given value.</summary>
	public static IntVector3 operator /(IntVector3 value, Int32 denominator)
	{
		return new IntVector3(value.X / denominator, value.Y / denominator, value.Z / denominator);
	}

	/// <summary>Determines whether two specified <see cref="IntVector3"/> objects have the same value.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> object to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> object to compare.</param>
	/// <returns><c>true</c> if the <paramref name="left"/> and <paramref name="right"/> have the same value; otherwise, <c>false</c>.</returns>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(IntVector3 left, IntVector3 right)
	{
		// Equality is exact and component-wise. The ref call passes right by reference without
		// copying it again.
		return left.ValuesEqual(ref right);
	}

	/// <summary>Determines whether two specified <see cref="IntVector3"/> objects have different values.</summary>
	/// <param name="left">The first <see cref="IntVector3"/> object to compare.</param>
	/// <param name="right">The second <see cref="IntVector3"/> object to compare.</param>
	/// <returns><c>true</c> if the value of <paramref name="left"/> is different from the value of <paramref name="right"/>; otherwise, <c>false</c>.</returns>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(IntVector3 left, IntVector3 right)
	{
		return !left.ValuesEqual(ref right);
	}

	/// <summary>Performs an explicit conversion from <see cref="IntVector3"/> to <see cref="RenderMode"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static explicit operator RenderMode(IntVector3 value)
	{
		// Only X and Y are passed to RenderMode. Z is dropped, so the conversion cannot be
		// reversed.
		return new RenderMode(value.X, value.Y);
	}

	/// <summary>Performs an explicit conversion from <see cref="IntVector3"/> to <see cref="Vector3"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static explicit operator Vector3(IntVector3 value)
	{
		return new Vector3(value.X, value.Y, value.Z);
	}

	/// <summary>
	/// Returns a <see cref="System.String"/> that represents the current object.
	/// </summary>
	/// <returns>A <see cref="System.String"/> that represents the current object.</returns>
	public override string ToString()
	{
		// Formats with the current culture. The resource format string must take three arguments,
		// in the order X, Y, Z.
		return string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString(984716964), X, Y, Z);
	}

	/// <summary>Returns a <see cref="string"/> representing this instance.</summary>
	/// <param name="format">The format.</param>
	/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
	public string ToFormattedString(string format)
	{
		// A null format falls back to ToString, which uses the current culture.
		if (format == null) return ToString();

		// Each component is formatted on its own with the given numeric format before being placed
		// into the shared three-slot template.
		return string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceStrings.GetString(984716964), 
			X.ToString(format, System.Globalization.CultureInfo.CurrentCulture),
			Y.ToString(format, System.Globalization.CultureInfo.CurrentCulture),
			Z.ToString(format, System.Globalization.CultureInfo.CurrentCulture));
	}

	/// <summary>Returns a <see cref="string"/> representing this instance.</summary>
	/// <param name="formatProvider">The format provider.</param>
	/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
	public string ToFormattedString(IFormatProvider formatProvider)
	{
		return string.Format(formatProvider, ResourceStrings.GetString(984716964), X, Y, Z);
	}

	/// <summary>Returns a <see cref="string"/> representing this instance.</summary>
	/// <param name="format">The format.</param>
	/// <param name="formatProvider">The format provider.</param>
	/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
	public string ToString(string format, IFormatProvider formatProvider)
	{
		if (format == null) ToFormattedString(formatProvider);

		return string.Format(formatProvider, ResourceStrings.GetString(984716964), 
			X.ToString(format, formatProvider), 
			Y.ToString(format, formatProvider), 
			Z.ToString(format, formatProvider));
	}

	/// <summary>
	/// Returns the hash code for this instance.
	/// </summary>
	/// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
	public override int GetHashCode()
	{
		// The unchecked block lets the multiplications wrap instead of throwing, even in a checked
		// build. For (1, 2, 3): 1*397 = 397, 397^2 = 399, 399*397 = 158403, and 158403^3 = 158400.
		unchecked
		{
			// The hash mixes exactly the fields that ValuesEqual compares, so equal vectors always
			// produce equal hash codes.
			Int32 hashCode = this.X;
			hashCode = (hashCode * 397) ^ this.Y;
			hashCode = (hashCode * 397) ^ this.Z;
			return hashCode;
		}
	}

	/// <summary>Determines whether the specified <see cref="IntVector3"/> is equal to this instance.</summary>
	/// <param name="other">The <see cref="IntVector3"/> to compare with this instance.</param>
	/// <returns><c>true</c> if the specified <see cref="IntVector3"/> is equal to this instance; otherwise, <c>false</c>.</returns>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool ValuesEqual(ref IntVector3 other)
	{
		// other is read but never written. Passing it by ref avoids copying the struct.
		return (
			other.X == this.X &&
			other.Y == this.Y &&
			other.Z == this.Z);
	}

	/// <summary>Returns a value that indicates whether the current instance is equal to a specified <see cref="IntVector3"/>.</summary>
	/// <param name="other">The <see cref="IntVector3"/> to compare.</param>
	/// <returns><c>true</c> if the current instance is equal to the specified <see cref="IntVector3"/>; otherwise, <c>false</c>.</returns>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool Equals(IntVector3 other)
	{
		return ValuesEqual(ref other);
	}

	/// <summary>Returns a value that indicates whether the current instance is equal to a specified <see cref="System.Object"/>.</summary>
	/// <param name="value">The <see cref="System.Object"/> to make the comparison with.</param>
	/// <returns><c>true</c> if the current instance is equal to the specified <see cref="System.Object"/>; otherwise, <c>false</c>.</returns>
	public override bool Equals(object value)
	{
		// Only a boxed IntVector3 matches. Null and any other type, including IntTriple, return
		// false even where a conversion exists.
		if (!(value is IntVector3)) return false;

		// Unboxing makes a local copy, so the ref passed to ValuesEqual points at that copy and
		// not at the boxed value.
		var strongValue = (IntVector3)value;
		return ValuesEqual(ref strongValue);
	}

	/// <summary>Performs an implicit conversion from an array of <see cref="int"/> to <see cref="IntVector3"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static implicit operator IntVector3(Int32[] value)
	{
		// This implicit conversion can throw: a null array or one whose length is not three fails
		// in the array constructor.
		return new IntVector3(value);
	}

	/// <summary>Performs an implicit conversion from <see cref="IntVector3"/> to an array of <see cref="int"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static implicit operator Int32[](IntVector3 value)
	{
		// Each conversion allocates a fresh three-element array.
		return value.ToArray();
	}

	/// <summary>Reinterprets an <see cref="IntVector3"/> as an <see cref="IntTriple"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static unsafe implicit operator IntTriple(IntVector3 value)
	{
		// Reinterprets the bytes without converting them. Sequential layout with Pack = 4 puts X,
		// Y and Z at offsets 0, 4 and 8 (12 bytes), so IntTriple must have the same size and field
		// order or the values will be scrambled.
		return *(IntTriple*)(&value);
	}

	/// <summary>Reinterprets an <see cref="IntTriple"/> as an <see cref="IntVector3"/>.</summary>
	/// <param name="value">The value.</param>
	/// <returns>The result of the conversion.</returns>
	public static unsafe implicit operator IntVector3(IntTriple value)
	{
		// The reverse reinterpretation relies on the same 12-byte layout as the conversion to
		// IntTriple.
		return *(IntVector3*)(&value);
	}
}
