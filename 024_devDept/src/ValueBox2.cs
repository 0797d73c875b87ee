/*
 * Converts between managed objects and a native tagged value made of a 16-bit type word, three
 * reserved words and an overlapping union payload. The low 12 bits of the type word hold a
 * ValueKind and the high 4 bits a ValueCategory. ToObject reads the payload according to both
 * fields: in category None it returns scalars, strings, DateTimes or COM wrappers, and in category
 * Vector it builds managed arrays from a counted native buffer. FromObject writes only single
 * scalars, COM objects, DateTimes and strings, always in category None, and throws for anything
 * else. NativeObjectWrapper is a ComObjectBase subclass built from a raw handle.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

[GuidAttribute( "D80DD70C-8D2F-4751-94A1-03C79B3556DB" )]
internal sealed class NativeObjectWrapper : ComObjectBase
{
	public NativeObjectWrapper( IntPtr handle ) : base( handle )
	{
	}

	/// <summary>
	/// A zero handle converts to null rather than to a wrapper around a null pointer.
	/// </summary>
	public static explicit operator NativeObjectWrapper( IntPtr handle )
	{
		if( handle != IntPtr.Zero )
		{
			return new NativeObjectWrapper( handle );
		}

		return null;
	}
}

internal struct ValueBox2
{
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private ushort typeBits;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private ushort reserved1;

	/// <summary>
	/// With the type word, the three reserved words take 8 bytes in total, which places the payload
	/// at byte offset 8.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private ushort reserved2;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private ushort reserved3;

	[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
	private ValueBox2.ValuePayload payload;

	/// <summary>
	/// Mask 4095 keeps the low 12 bits; e.g. a type word of 0x1003 yields kind 3 and category
	/// 0x1000.
	/// </summary>
	public ValueKind GetValueKind()
	{
		return ( ValueKind )( typeBits & 4095 );
	}

	public void SetValueKind( ValueKind a )
	{
		// The category bits are preserved; the kind passed in must fit in 12 bits, or its extra
		// bits would OR into the category.
		typeBits = ( ushort )( ( typeBits & 61440 ) | ( ushort )a );
	}

	public ValueCategory GetValueCategory()
	{
		return ( ValueCategory )( typeBits & 61440 );
	}

	public void SetValueCategory( ValueCategory a )
	{
		// The kind bits are preserved; the category passed in must use only the top 4 bits, which
		// 61440 (0xF000) masks.
		typeBits = ( ushort )( ( typeBits & 4095 ) | ( ushort )a );
	}

	/// <summary>
	/// Reads the payload as the member chosen by the current kind; categories other than None and
	/// Vector return null.
	/// </summary>
	public unsafe object ToObject()
	{
		ValueCategory category = this.GetValueCategory();
		if( category == ValueCategory.None )
		{
			ValueKind kind = this.GetValueKind();
			switch( kind )
			{
				case ValueKind.Int16:
				{
					return payload.Int16Value;
				}

				case ValueKind.Int32:
				// Both kinds read the same 32-bit member, so they produce identical boxed ints.
				case ValueKind.Int:
				{
					return payload.Int32Value;
				}

				case ValueKind.Single:
				{
					return payload.SingleValue;
				}

				case ValueKind.Double:
				{
					return payload.DoubleValue;
				}

				case ValueKind.BStr:
				{
					throw new NotSupportedException();
				}

				case ValueKind.Dispatch:
				case ValueKind.Unknown:
				{
					// Wraps the stored pointer in a new ComObjectBase each call, so repeated calls
					// give distinct wrapper objects over the same pointer.
					return new ComObjectBase( payload.PointerValue );
				}

				case ValueKind.Bool:
				{
					// Any nonzero 32-bit value reads as true, not just one particular encoding.
					return payload.Int32Value != 0;
				}

				case ValueKind.SByte:
				{
					return payload.SByteValue;
				}

				case ValueKind.Byte:
				{
					return payload.ByteValue;
				}

				case ValueKind.UInt16:
				{
					return payload.UInt16Value;
				}

				case ValueKind.UInt32:
				case ValueKind.UInt:
				{
					return payload.UInt32Value;
				}

				case ValueKind.Int64:
				{
					return payload.Int64Value;
				}

				case ValueKind.UInt64:
				{
					return payload.UInt64Value;
				}

				case ValueKind.Pointer:
				case ValueKind.NativeInt:
				{
					return payload.PointerValue;
				}

				case ValueKind.AnsiString:
				{
					// Reads up to the first null terminator at the stored pointer.
					return Marshal.PtrToStringAnsi( payload.PointerValue );
				}

				case ValueKind.UnicodeString:
				{
					return Marshal.PtrToStringUni( payload.PointerValue );
				}

				case ValueKind.FileTime:
				{
					// FromFileTime converts the stored UTC file time into local time.
					return DateTime.FromFileTime( payload.Int64Value );
				}

				case ValueKind.Blob:
				{
					// Count is a pointer-sized field cast to int; a zero count returns an empty
					// array without touching Data.
					byte[] array = new byte[ ( int )payload.ArrayValue.Count ];
					if( array.Length > 0 )
					{
						NativeMemory.Copy( payload.ArrayValue.Data, array, 0, array.Length );
					}

					return array;
				}
			}
		}
		else if( category == ValueCategory.Vector )
		{
			// Count is read as an element count, not a byte count, and each case below sizes its
			// array from it.
			int num = ( int )payload.ArrayValue.Count;
			ValueKind kind = this.GetValueKind();
			switch( kind )
			{
				case ValueKind.Int16:
				{
					short[] array = new short[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array, 0, num );
					return array;
				}

				case ValueKind.Int32:
				case ValueKind.Int:
				{
					int[] array2 = new int[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array2, 0, num );
					return array2;
				}

				case ValueKind.Single:
				{
					float[] array3 = new float[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array3, 0, num );
					return array3;
				}

				case ValueKind.Double:
				{
					double[] array4 = new double[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array4, 0, num );
					return array4;
				}

				case ValueKind.BStr:
				{
					throw new NotSupportedException();
				}

				case ValueKind.Dispatch:
				case ValueKind.Unknown:
				{
					ComObjectBase[] array5 = new ComObjectBase[ num ];
					for( int i = 0; i < num; i++ )
					{
						// Elements are pointer-sized slots, so slot i sits at byte offset i *
						// IntPtr.Size, e.g. 16 for i = 2 in a 64-bit process.
						array5[ i ] = new ComObjectBase( Marshal.ReadIntPtr( payload.ArrayValue.Data, i * IntPtr.Size ) );
					}

					return array5;
				}

				case ValueKind.Bool:
				{
					NativeBool[] flags = new NativeBool[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, flags, 0, num );
					// The native booleans are first copied in their own layout and then converted
					// to a managed bool array.
					return NativeMemory.ToBooleanArray( flags );
				}

				case ValueKind.SByte:
				{
					sbyte[] array6 = new sbyte[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array6, 0, num );
					return array6;
				}

				case ValueKind.Byte:
				{
					byte[] array7 = new byte[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array7, 0, num );
					return array7;
				}

				case ValueKind.UInt16:
				{
					ushort[] array8 = new ushort[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array8, 0, num );
					return array8;
				}

				case ValueKind.UInt32:
				case ValueKind.UInt:
				{
					uint[] array9 = new uint[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array9, 0, num );
					return array9;
				}

				case ValueKind.Int64:
				{
					long[] array10 = new long[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array10, 0, num );
					return array10;
				}

				case ValueKind.UInt64:
				{
					ulong[] array11 = new ulong[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array11, 0, num );
					return array11;
				}

				case ValueKind.Pointer:
				case ValueKind.NativeInt:
				{
					IntPtr[] array12 = new IntPtr[ num ];
					NativeMemory.Copy( payload.ArrayValue.Data, array12, 0, num );
					return array12;
				}

				case ValueKind.AnsiString:
				{
					string[] array13 = new string[ num ];
					for( int j = 0; j < num; j++ )
					{
						// Each slot holds a pointer to a separate null-terminated ANSI string.
						array13[ j ] = Marshal.PtrToStringAnsi( Marshal.ReadIntPtr( payload.ArrayValue.Data, j * IntPtr.Size ) );
					}

					return array13;
				}

				case ValueKind.UnicodeString:
				{
					string[] array14 = new string[ num ];
					for( int k = 0; k < num; k++ )
					{
						array14[ k ] = Marshal.PtrToStringUni( Marshal.ReadIntPtr( payload.ArrayValue.Data, k * IntPtr.Size ) );
					}

					return array14;
				}

				case ValueKind.FileTime:
				{
					DateTime[] array15 = new DateTime[ num ];
					for( int l = 0; l < num; l++ )
					{
						// File times are 8-byte values, so element l is read at byte offset l * 8.
						array15[ l ] = DateTime.FromFileTime( Marshal.ReadInt64( payload.ArrayValue.Data, l * 8 ) );
					}

					return array15;
				}

				// Kinds not listed in the Vector switch return null, while BStr alone throws.
				default:
				{
					return null;
				}
			}
		}
		// Reached for other categories and for category None kinds that have no case, such as
		// Null.
		return null;
	}

	/// <summary>
	/// A null argument is stored as kind Null with category None and leaves the payload untouched.
	/// </summary>
	public void FromObject( object a )
	{
		if( a == null )
		{
			SetValueCategory( ValueCategory.None );
			SetValueKind( ValueKind.Null );
			return;
		}
		Type type = a.GetType();
		// The category is reset before the kind is chosen, so a value that previously held a
		// Vector is turned back into a single value.
		SetValueCategory( ValueCategory.None );
		// Primitives with no case here, such as bool, char or IntPtr, fall through to the
		// ArgumentException at the end.
		if( type.GetTypeInfo().IsPrimitive )
		{
			if( type == typeof( byte ) )
			{
				SetValueKind( ValueKind.Byte );
				payload.ByteValue = ( byte )a;
				return;
			}
			if( type == typeof( sbyte ) )
			{
				SetValueKind( ValueKind.SByte );
				payload.SByteValue = ( sbyte )a;
				return;
			}
			if( type == typeof( int ) )
			{
				SetValueKind( ValueKind.Int32 );
				payload.Int32Value = ( int )a;
				return;
			}
			if( type == typeof( uint ) )
			{
				SetValueKind( ValueKind.UInt32 );
				payload.UInt32Value = ( uint )a;
				return;
			}
			if( type == typeof( long ) )
			{
				SetValueKind( ValueKind.Int64 );
				payload.Int64Value = ( long )a;
				return;
			}
			if( type == typeof( ulong ) )
			{
				SetValueKind( ValueKind.UInt64 );
				payload.UInt64Value = ( ulong )a;
				return;
			}
			if( type == typeof( short ) )
			{
				SetValueKind( ValueKind.Int16 );
				payload.Int16Value = ( short )a;
				return;
			}
			if( type == typeof( ushort ) )
			{
				SetValueKind( ValueKind.UInt16 );
				payload.UInt16Value = ( ushort )a;
				return;
			}
			if( type == typeof( float ) )
			{
				SetValueKind( ValueKind.Single );
				payload.SingleValue = ( float )a;
				return;
			}
			if( type == typeof( double ) )
			{
				SetValueKind( ValueKind.Double );
				payload.DoubleValue = ( double )a;
				return;
			}
		}
		else
		{
			if( a is ComObjectBase )
			{
				SetValueKind( ValueKind.Unknown );
				payload.PointerValue = ( ( ComObjectBase )a ).GetPointer();
				return;
			}
			if( a is DateTime )
			{
				SetValueKind( ValueKind.FileTime );
				// ToFileTime treats the DateTime as local time unless it is marked UTC, and it
				// throws for times before the file-time epoch.
				payload.Int64Value = ( ( DateTime )a ).ToFileTime();
				return;
			}
			if( a is string text )
			{
				SetValueKind( ValueKind.UnicodeString );
				// The string is copied into COM task memory, so whoever releases the payload must
				// free it with the matching COM task allocator call.
				payload.PointerValue = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni( text );
				return;
			}
		}
		throw new ArgumentException( string.Format( CultureInfo.InvariantCulture, StringTable.GetString( 873909829 ), new object[]
		{
			type.Name
		} ) );
	}

	/// <summary>
	/// Every member starts at offset 0, so the members overlay one another; writing one and reading
	/// another reinterprets the same bytes, and the size is that of the largest member, the
	/// two-pointer ArrayHeader.
	/// </summary>
	[StructLayoutAttribute( LayoutKind.Explicit )]
	private struct ValuePayload
	{
		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public byte ByteValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public sbyte SByteValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public ushort UInt16Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public short Int16Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public uint UInt32Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public int Int32Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public ulong UInt64Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public long Int64Value;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public float SingleValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public double DoubleValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public IntPtr PointerValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public ValueBox2.ValuePayload.TimeUnion StructValue;

		[FieldOffsetAttribute( 0 )]
		[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
		public ValueBox2.ValuePayload.ArrayHeader ArrayValue;

		/// <summary>
		/// Splits a 64-bit value into an unsigned low half and a signed high half.
		/// </summary>
		public struct WordPair
		{
			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public uint Low;

			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public int High;
		}

		/// <summary>
		/// Count comes before Data; Blob and Vector values read both, with Count giving bytes for
		/// Blob and elements for Vector.
		/// </summary>
		public struct ArrayHeader
		{
			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public IntPtr Count;

			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public IntPtr Data;
		}

		/// <summary>
		/// Pair and Combined overlap, so a 64-bit value can be read whole or as two 32-bit halves;
		/// on little-endian hardware Low is the low-order half.
		/// </summary>
		[StructLayout( LayoutKind.Explicit )]
		public struct TimeUnion
		{
			[FieldOffset( 0 )]
			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public ValueBox2.ValuePayload.WordPair Pair;

			[FieldOffset( 0 )]
			[System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
			public long Combined;
		}
	}
}
