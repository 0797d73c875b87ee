/*
 * Holds a four-component boolean vector as four ints, 1 for true and 0 for false, which gives a
 * fixed 16-byte sequential layout that can be reinterpreted as another struct. The indexer, array
 * conversions, formatting and equality all read components through the Get methods, so any nonzero
 * int reads as true. Static fields provide the all-false, single-axis and all-true vectors.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
internal struct BoolVector4 : IEquatable<BoolVector4>, IFormattable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int ComponentX;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int ComponentY;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int ComponentZ;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	internal int ComponentW;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly int SizeInBytes = Marshal.SizeOf(typeof(BoolVector4));

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 Zero = default(BoolVector4);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 UnitX = new BoolVector4(true, false, false, false);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 UnitY = new BoolVector4(false, true, false, false);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 UnitZ = new BoolVector4(false, false, true, false);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 UnitW = new BoolVector4(false, false, false, true);

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public static readonly BoolVector4 All = new BoolVector4(true, true, true, true);

	public BoolVector4(bool value)
	{
		ComponentX = value ? 1 : 0;
		ComponentY = value ? 1 : 0;
		ComponentZ = value ? 1 : 0;
		ComponentW = value ? 1 : 0;
	}

	public BoolVector4(bool x, bool y, bool z, bool w)
	{
		ComponentX = x ? 1 : 0;
		ComponentY = y ? 1 : 0;
		ComponentZ = z ? 1 : 0;
		ComponentW = w ? 1 : 0;
	}

	/// <summary>
	/// Rejects null with ArgumentNullException and any length other than 4 with
	/// ArgumentOutOfRangeException; element 0 goes to X and element 3 to W.
	/// </summary>
	public BoolVector4(bool[] array)
	{
		if (array == null)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984713363));
		}

		if (array.Length != 4)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984713348), ResourceStrings.GetString(984713401));
		}

		ComponentX = array[0] ? 1 : 0;
		ComponentY = array[1] ? 1 : 0;
		ComponentZ = array[2] ? 1 : 0;
		ComponentW = array[3] ? 1 : 0;
	}

	public bool GetX()
	{
		return ComponentX != 0;
	}

	public void SetX(bool value)
	{
		ComponentX = value ? 1 : 0;
	}

	public bool GetY()
	{
		return ComponentY != 0;
	}

	public void SetY(bool value)
	{
		ComponentY = value ? 1 : 0;
	}

	public bool GetZ()
	{
		return ComponentZ != 0;
	}

	public void SetZ(bool value)
	{
		ComponentZ = value ? 1 : 0;
	}

	public bool GetW()
	{
		return ComponentW != 0;
	}

	public void SetW(bool value)
	{
		ComponentW = value ? 1 : 0;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool this[int index]
	{
		get
		{
			switch (index)
			{
				case 0:
					return this.GetX();
				case 1:
					return this.GetY();
				case 2:
					return this.GetZ();
				case 3:
					return this.GetW();
				default:
					throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984713598), ResourceStrings.GetString(984713587));
			}
		}
		set
		{
			switch (index)
			{
				case 0:
					this.SetX(value);
					break;
				case 1:
					this.SetY(value);
					break;
				case 2:
					this.SetZ(value);
					break;
				case 3:
					this.SetW(value);
					break;
				default:
					throw new ArgumentOutOfRangeException(ResourceStrings.GetString(984713535), ResourceStrings.GetString(984713587));
			}
		}
	}

	public bool[] ToBoolArray()
	{
		return new bool[]
		{
			this.GetX(),
			this.GetY(),
			this.GetZ(),
			this.GetW()
		};
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(BoolVector4 a, BoolVector4 b)
	{
		return a.EqualsComponents(ref b);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(BoolVector4 a, BoolVector4 b)
	{
		return !a.EqualsComponents(ref b);
	}

	public override string ToString()
	{
		return string.Format(CultureInfo.CurrentCulture, ResourceStrings.GetString(984713520), new object[]
		{
			GetX(),
			GetY(),
			GetZ(),
			GetW()
		});
	}

	public string ToString(string format, IFormatProvider formatProvider)
	{
		// A null format falls back to the same resource format string that the parameterless
		// ToString uses with the current culture.
		return string.Format(formatProvider, format ?? ResourceStrings.GetString(984713520), new object[]
		{
			this.GetX(),
			this.GetY(),
			this.GetZ(),
			this.GetW()
		});
	}

	public override int GetHashCode()
	{
		// Combines the raw ints with multiplier 397 and XOR; for All the steps give 1, 396 and
		// 157213, then the result 62413560, while Zero hashes to 0.
		int num = ComponentX;
		num = (num * 397 ^ ComponentY);
		num = (num * 397 ^ ComponentZ);
		return num * 397 ^ ComponentW;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EqualsComponents(ref BoolVector4 rhs)
	{
		// Compares decoded booleans, not raw ints, so components holding 1 and 2 compare equal.
		return rhs.GetX() == this.GetX() && rhs.GetY() == this.GetY() && rhs.GetZ() == this.GetZ() && rhs.GetW() == this.GetW();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool Equals(BoolVector4 other)
	{
		return this.EqualsComponents(ref other);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is BoolVector4))
		{
			return false;
		}

		BoolVector4 vector = (BoolVector4)obj;
		return this.EqualsComponents(ref vector);
	}

	/// <summary>
	/// Goes through the array constructor, so converting a null array or one without exactly four
	/// elements throws.
	/// </summary>
	public static implicit operator BoolVector4(bool[] rgb)
	{
		return new BoolVector4(rgb);
	}

	public static implicit operator bool[](BoolVector4 v)
	{
		return v.ToBoolArray();
	}

	public unsafe static implicit operator axb(BoolVector4 v)
	{
		// Copies the 16 bytes of v as an axb, so axb must match this struct's size and field order
		// for components to line up.
		return *(axb*)(&v);
	}

	public unsafe static implicit operator BoolVector4(axb v)
	{
		return *(BoolVector4*)(&v);
	}
}
