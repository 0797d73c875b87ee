/*
 * Holds plain data records, a family of typed variant values, a byte store inside a SecureString,
 * a block-buffering transform, a padding-stripping decryptor and Windows CNG (ncrypt) interop
 * declarations. Variant classes pass a numeric kind code to their base, and their CopyFrom
 * switches on the source's kind to convert its value, throwing ArgumentOutOfRangeException for
 * kinds they do not list. BlockBuffer keeps at most one partial block between calls and hands only
 * full blocks to its ITransformer until FinalizeInto flushes the rest. Pkcs1Decryptor runs one
 * engine block and returns the bytes after a zero separator.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Mutable record; the flag helpers test single bits of the flags byte, so flags 6 (binary 110)
/// makes HasFlagTwo and HasFlagFour true and HasFlagEight false.
/// </summary>
internal sealed class ModuleInfo
{
	public ModuleInfo()
	{
	}

	public LinkInfo[] GetLinks()
	{
		return this.links;
	}

	public void SetLinks(LinkInfo[] a)
	{
		this.links = a;
	}

	public ItemInfo[] GetItems()
	{
		return this.items;
	}

	public void SetItems(ItemInfo[] a)
	{
		this.items = a;
	}

	public string GetLabel()
	{
		return this.label;
	}

	public void SetLabel(string a)
	{
		this.label = a;
	}

	public int GetSize()
	{
		return this.size;
	}

	public void SetSize(int a)
	{
		this.size = a;
	}

	public int GetDepth()
	{
		return this.depth;
	}

	public void SetDepth(int a)
	{
		this.depth = a;
	}

	public byte GetFlags()
	{
		return this.flags;
	}

	public void SetFlags(byte a)
	{
		this.flags = a;
	}

	public bool HasFlagFour()
	{
		return (int)(this.GetFlags() & 4) != 0;
	}

	public bool HasFlagTwo()
	{
		return (int)(this.GetFlags() & 2) != 0;
	}

	public bool HasFlagEight()
	{
		return (int)(this.GetFlags() & 8) != 0;
	}

	private int depth;

	private ItemInfo[] items;

	private string label;

	private int size;

	private byte flags;

	private LinkInfo[] links;
}

internal sealed class ItemInfo
{
	public ItemInfo()
	{
	}

	public int GetIndex()
	{
		return this.index;
	}

	public void SetIndex(int a)
	{
		this.index = a;
	}

	public bool GetIsActive()
	{
		return this.isActive;
	}

	public void SetIsActive(bool a)
	{
		this.isActive = a;
	}

	private int index;

	private bool isActive;
}

internal sealed class LittleEndian
{
	private LittleEndian()
	{
	}

	/// <summary>
	/// Writes least significant byte first into b[c]..b[c+3]; 0x12345678 becomes 78 56 34 12, and b
	/// must hold c+3 or an IndexOutOfRangeException is thrown midway.
	/// </summary>
	internal static void WriteUInt32(uint a, byte[] b, int c)
	{
		b[c] = (byte)a;
		c++;
		b[c] = (byte)(a >> 8);
		c++;
		b[c] = (byte)(a >> 16);
		c++;
		b[c] = (byte)(a >> 24);
	}

	/// <summary>
	/// Inverse of WriteUInt32: bytes 78 56 34 12 at b rebuild 0x12345678, and the top byte is
	/// widened to uint before shifting so bit 31 lands in an unsigned result.
	/// </summary>
	internal static uint ReadUInt32(byte[] a, int b)
	{
		int num = (int)a[b];
		b++;
		int num2 = num | (int)a[b] << 8;
		b++;
		int num3 = num2 | (int)a[b] << 16;
		b++;
		return (uint)num3 | (uint)a[b] << 24;
	}
}

/// <summary>
/// Stores each byte as one char of value byte+1 at the same position in a SecureString, so no
/// stored char is ever '\0'; the position argument of Encode and Decode is not used.
/// </summary>
internal sealed class SecureStringBuffer : IByteBuffer, IDisposable
{
	public SecureStringBuffer()
	{
	}

	public int GetLength()
	{
		return this.secureString.Length;
	}

	public IByteBuffer Clone()
	{
		// Returns a new empty buffer; the stored bytes are not carried over.
		return new SecureStringBuffer();
	}

	/// <summary>
	/// Every read copies the whole string to unmanaged UTF-16 memory, reads the 2-byte unit at
	/// offset a*2, and in finally wipes the local char and zero-frees the copy even when decoding
	/// throws.
	/// </summary>
	public void ReadByte(int a, out byte b)
	{
		if (a < 0 || a >= this.GetLength())
		{
			throw new ArgumentOutOfRangeException();
		}
		IntPtr intPtr = IntPtr.Zero;
		char c = '\0';
		try
		{
			intPtr = Marshal.SecureStringToGlobalAllocUnicode(this.secureString);
			c = (char)Marshal.ReadInt16(intPtr, a * 2);
			b = SecureStringBuffer.Decode(c, a);
		}
		finally
		{
			SecureMemory.Wipe(ref c);
			if (intPtr != IntPtr.Zero)
			{
				Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
			}
		}
	}

	/// <summary>
	/// Writing past the end grows the string: with length 2 and a = 4, positions 2 and 3 get
	/// Encode(0) and position 4 gets Encode(b), giving length 5; b itself is never changed.
	/// </summary>
	public void ExchangeByte(int a, ref byte b)
	{
		int length = this.secureString.Length;
		while (length <= a)
		{
			if (length != a)
			{
				this.secureString.AppendChar(SecureStringBuffer.Encode(0, length));
				length++;
			}
			else
			{
				this.secureString.AppendChar(SecureStringBuffer.Encode(b, length));
				length++;
			}
		}
		// Needed when a is already inside the string; after growth it rewrites the char just
		// appended with the same value.
		this.secureString.SetAt(a, SecureStringBuffer.Encode(b, a));
	}

	private static char Encode(byte a, int b)
	{
		return (char)(a + 1);
	}

	private static byte Decode(char a, int b)
	{
		return (byte)(a - '\u0001');
	}

	public void Flush()
	{
		this.secureString.Clear();
	}

	/// <summary>
	/// After this the field is null, so any later call on the buffer throws NullReferenceException.
	/// </summary>
	public void Dispose()
	{
		this.secureString.Dispose();
		this.secureString = null;
	}

	private SecureString secureString = new SecureString();
}

/// <summary>
/// Base for kinds that hold no readable value: both GetValue and SetValue throw
/// InvalidOperationException, while the kind code is passed through to VariantBase.
/// </summary>
internal abstract class UnsupportedValue : VariantBase
{
	public UnsupportedValue(int a) : base(a)
	{
	}

	public override object GetValue()
	{
		throw new InvalidOperationException();
	}

	public override void SetValue(object a)
	{
		throw new InvalidOperationException();
	}
}

/// <summary>
/// Immutable pair; both parameters must be non-null, checked in constructor order, so a null b is
/// reported even when c is also null.
/// </summary>
internal sealed class KeyParameterPair
{
	public KeyParameterPair(bool a, KeyParameter b, KeyParameter c)
	{
		if (b == null)
		{
			throw new ArgumentNullException(StringTable.Get(1542152734));
		}
		if (c == null)
		{
			throw new ArgumentNullException(StringTable.Get(1542152712));
		}
		this.flag = a;
		this.first = b;
		this.second = c;
	}

	public bool GetFlag()
	{
		return this.flag;
	}

	public KeyParameter GetFirst()
	{
		return this.first;
	}

	public KeyParameter GetSecond()
	{
		return this.second;
	}

	private readonly bool flag;

	private readonly KeyParameter first;

	private readonly KeyParameter second;
}

internal sealed class TextOptionEntry : EntryBase
{
	public TextOptionEntry()
	{
	}

	public string GetText()
	{
		return this.text;
	}

	public void SetText(string a)
	{
		this.text = a;
	}

	public bool GetIsOptional()
	{
		return this.isOptional;
	}

	public void SetIsOptional(bool a)
	{
		this.isOptional = a;
	}

	public bool GetIsReadOnly()
	{
		return this.isReadOnly;
	}

	public void SetIsReadOnly(bool a)
	{
		this.isReadOnly = a;
	}

	public ChildEntry[] GetChildren()
	{
		return this.children;
	}

	public void SetChildren(ChildEntry[] a)
	{
		this.children = a;
	}

	public int GetStartIndex()
	{
		return this.startIndex;
	}

	public void SetStartIndex(int a)
	{
		this.startIndex = a;
	}

	public int GetEndIndex()
	{
		return this.endIndex;
	}

	public void SetEndIndex(int a)
	{
		this.endIndex = a;
	}

	public override byte GetEntryType()
	{
		return 3;
	}

	private string text;

	private bool isOptional;

	private bool isReadOnly;

	private ChildEntry[] children;

	/// <summary>
	/// Both indexes start at -1 until a caller sets them.
	/// </summary>
	private int startIndex = -1;

	private int endIndex = -1;
}

/// <summary>
/// Kind 3 variant wrapping a UIntPtr.
/// </summary>
internal sealed class PointerValue : VariantBase
{
	public PointerValue() : base(3)
	{
	}

	public UIntPtr GetPointer()
	{
		return this.pointer;
	}

	public void SetPointer(UIntPtr a)
	{
		this.pointer = a;
	}

	public override VariantBase Clone()
	{
		PointerValue pointerValue = new PointerValue();
		pointerValue.SetPointer(this.pointer);
		pointerValue.SetTag(this.GetTag());
		return pointerValue;
	}

	public override object GetValue()
	{
		return this.GetPointer();
	}

	/// <summary>
	/// Unboxing cast: the object must be a boxed UIntPtr, otherwise InvalidCastException.
	/// </summary>
	public override void SetValue(object a)
	{
		this.SetPointer((UIntPtr)a);
	}

	/// <summary>
	/// Copies the tag first, so an unsupported kind still leaves the tag changed before the
	/// exception.
	/// </summary>
	public override VariantBase CopyFrom(VariantBase a)
	{
		this.SetTag(a.GetTag());
		switch (a.GetKind())
		{
		case 3:
			this.SetPointer(((PointerValue)a).GetPointer());
			break;
		case 7:
			this.SetPointer((UIntPtr)((uint)((UInt16Variant)a).GetUInt16()));
			break;
		case 10:
			// The int is sign-extended: -1 becomes 0xFFFFFFFFFFFFFFFF, which UIntPtr can hold only
			// in a 64-bit process.
			this.SetPointer((UIntPtr)((ulong)((IntegerValue)a).GetStoredValue()));
			break;
		case 11:
			// Unboxes the held object, so it must be a boxed UIntPtr.
			this.SetPointer((UIntPtr)((ObjectVariant)a).GetObject());
			break;
		case 14:
			this.SetPointer((UIntPtr)((UInt32Variant)a).GetUInt32());
			break;
		case 15:
			this.SetPointer((UIntPtr)((uint)((ByteVariant)a).GetByte()));
			break;
		case 16:
			this.SetPointer((UIntPtr)((ulong)((Int64Variant)a).GetInt64()));
			break;
		case 17:
			this.SetPointer((UIntPtr)((ulong)((IntPtrVariant)a).GetIntPtr()));
			break;
		case 21:
			// Convert.ToUInt64 throws OverflowException for an enum whose value is negative.
			this.SetPointer(new UIntPtr(Convert.ToUInt64(((EnumVariant)a).GetEnum())));
			break;
		case 22:
			this.SetPointer((UIntPtr)((ulong)((CharVariant)a).GetChar()));
			break;
		case 24:
			this.SetPointer((UIntPtr)((UInt64Variant)a).GetUInt64());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	private UIntPtr pointer;
}

internal sealed class DebugTrace
{
	/// <summary>
	/// Calls to this method are removed at compile time unless DEBUG is defined.
	/// </summary>
	[Conditional("DEBUG")]
	public static void Trace(string a)
	{
	}
}

/// <summary>
/// Kind 20 reference to one element of an Array, addressed by a long index through
/// Array.GetValue/SetValue, which accept only one-dimensional arrays.
/// </summary>
internal sealed class ArrayElementRef : ReferenceVariant
{
	public ArrayElementRef() : base(20)
	{
	}

	public Array GetArray()
	{
		return this.array;
	}

	public void SetArray(Array a)
	{
		this.array = a;
	}

	public long GetIndex()
	{
		return this.index;
	}

	public void SetIndex(long a)
	{
		this.index = a;
	}

	public override object GetElement()
	{
		return this.array.GetValue(this.index);
	}

	public override void SetElement(object a)
	{
		this.array.SetValue(a, this.index);
	}

	/// <summary>
	/// Accepts only another kind 20 source; the tag is set before the kind check.
	/// </summary>
	public override VariantBase CopyFrom(VariantBase a)
	{
		this.SetTag(a.GetTag());
		int num = a.GetKind();
		if (num != 20)
		{
			throw new ArgumentOutOfRangeException();
		}
		ArrayElementRef arrayElementRef = (ArrayElementRef)a;
		this.SetArray(arrayElementRef.GetArray());
		this.SetIndex(arrayElementRef.GetIndex());
		this.SetOwner(arrayElementRef.GetOwner());
		return this;
	}

	public override VariantBase Clone()
	{
		ArrayElementRef arrayElementRef = new ArrayElementRef();
		arrayElementRef.SetArray(this.array);
		arrayElementRef.SetIndex(this.index);
		arrayElementRef.SetOwner(this.GetOwner());
		arrayElementRef.SetTag(this.GetTag());
		return arrayElementRef;
	}

	/// <summary>
	/// Casts without checking, so a different ReferenceVariant type throws InvalidCastException;
	/// targets match when the index is equal and both refer to the same array instance.
	/// </summary>
	public override bool IsSameTarget(ReferenceVariant a)
	{
		ArrayElementRef arrayElementRef = (ArrayElementRef)a;
		return this.GetIndex() == arrayElementRef.GetIndex() && this.GetArray() == arrayElementRef.GetArray();
	}

	private Array array;

	private long index;
}

/// <summary>
/// Buffer holds BufferedCount pending bytes, always fewer than one block between calls.
/// </summary>
internal class BlockBuffer : BufferedTransformBase
{
	protected BlockBuffer()
	{
	}

	public BlockBuffer(ITransformer a)
	{
		if (a == null)
		{
			throw new ArgumentNullException(StringTable.Get(1542156133));
		}
		this.Cipher = a;
		// The buffer is sized from the cipher's block size, so Buffer.Length and GetBlockSize
		// agree.
		this.Buffer = new byte[a.GetBlockSize()];
		this.BufferedCount = 0;
	}

	public override string GetTransformName()
	{
		return this.Cipher.GetLabel();
	}

	public override void Start(bool a, CipherOptions b)
	{
		this.IsFinal = a;
		// Reset runs before Configure, so leftover bytes from an earlier run never reach the newly
		// configured cipher.
		this.Reset();
		this.Cipher.Configure(a, b);
	}

	public override int GetBlockSize()
	{
		return this.Cipher.GetBlockSize();
	}

	/// <summary>
	/// Output for a non-final call is the largest whole-block count: block 16, 5 buffered, input 30
	/// gives 35 - 35 % 16 = 32.
	/// </summary>
	public override int GetFullBlockLength(int a)
	{
		int num = a + this.BufferedCount;
		int num2 = num % this.Buffer.Length;
		return num - num2;
	}

	public override int GetTotalLength(int a)
	{
		return a + this.BufferedCount;
	}

	/// <summary>
	/// Returns null for empty input; the array is trimmed if fewer bytes come out than the
	/// whole-block estimate.
	/// </summary>
	public override byte[] Transform(byte[] a, int b, int c)
	{
		if (a == null)
		{
			throw new ArgumentNullException(StringTable.Get(1542156054));
		}
		if (c < 1)
		{
			return null;
		}
		int num = this.GetFullBlockLength(c);
		byte[] array = (num > 0) ? new byte[num] : null;
		int num2 = this.TransformBlocks(a, b, c, array, 0);
		if (num > 0 && num2 < num)
		{
			byte[] array2 = new byte[num2];
			Array.Copy(array, 0, array2, 0, num2);
			array = array2;
		}
		return array;
	}

	/// <summary>
	/// Trace with block 16, 5 buffered, c = 30: 11 bytes fill the buffer and one block is
	/// processed, 16 more come straight from the input, the last 3 are buffered, and 32 is
	/// returned.
	/// </summary>
	public override int TransformBlocks(byte[] a, int b, int c, byte[] d, int e)
	{
		if (c < 1)
		{
			if (c < 0)
			{
				throw new ArgumentException(StringTable.Get(1542154472));
			}
			return 0;
		}
		else
		{
			int num = this.GetBlockSize();
			int num2 = this.GetFullBlockLength(c);
			// The output space check runs before any state changes, so a too-small d leaves the
			// buffer untouched.
			if (num2 > 0 && e + num2 > d.Length)
			{
				throw new InvalidDataLengthException(StringTable.Get(1542154269));
			}
			int num3 = 0;
			int num4 = this.Buffer.Length - this.BufferedCount;
			if (c > num4)
			{
				Array.Copy(a, b, this.Buffer, this.BufferedCount, num4);
				num3 += this.Cipher.ProcessBlock(this.Buffer, 0, d, e);
				this.BufferedCount = 0;
				c -= num4;
				b += num4;
				while (c > this.Buffer.Length)
				{
					num3 += this.Cipher.ProcessBlock(a, b, d, e + num3);
					c -= num;
					b += num;
				}
			}
			Array.Copy(a, b, this.Buffer, this.BufferedCount, c);
			this.BufferedCount += c;
			// A remainder that exactly fills the buffer is processed at once rather than kept
			// until the next call.
			if (this.BufferedCount == this.Buffer.Length)
			{
				num3 += this.Cipher.ProcessBlock(this.Buffer, 0, d, e + num3);
				this.BufferedCount = 0;
			}
			return num3;
		}
	}

	/// <summary>
	/// Flushes only what is buffered; with nothing pending it resets and returns the shared empty
	/// array.
	/// </summary>
	public override byte[] Finish()
	{
		byte[] emptyBytes = BufferedTransformBase.EmptyBytes;
		int num = this.GetTotalLength(0);
		if (num > 0)
		{
			emptyBytes = new byte[num];
			int num2 = this.FinalizeInto(emptyBytes, 0);
			if (num2 < emptyBytes.Length)
			{
				byte[] array = new byte[num2];
				Array.Copy(emptyBytes, 0, array, 0, num2);
				emptyBytes = array;
			}
		}
		else
		{
			this.Reset();
		}
		return emptyBytes;
	}

	/// <summary>
	/// Processes the input first, then flushes the remainder right after those bytes in the same
	/// array, trimming unused space.
	/// </summary>
	public override byte[] TransformFinal(byte[] a, int b, int c)
	{
		if (a == null)
		{
			throw new ArgumentNullException(StringTable.Get(1542156045));
		}
		int num = this.GetTotalLength(c);
		byte[] emptyBytes = BufferedTransformBase.EmptyBytes;
		if (num > 0)
		{
			emptyBytes = new byte[num];
			int num2 = (c > 0) ? this.TransformBlocks(a, b, c, emptyBytes, 0) : 0;
			num2 += this.FinalizeInto(emptyBytes, num2);
			if (num2 < emptyBytes.Length)
			{
				byte[] array = new byte[num2];
				Array.Copy(emptyBytes, 0, array, 0, num2);
				emptyBytes = array;
			}
		}
		else
		{
			this.Reset();
		}
		return emptyBytes;
	}

	/// <summary>
	/// The partial block is processed in place with whatever bytes follow BufferedCount in the
	/// buffer, and only BufferedCount output bytes are copied, so 3 pending bytes yield 3 output
	/// bytes. The finally block resets state even when a check throws.
	/// </summary>
	public override int FinalizeInto(byte[] a, int b)
	{
		int result;
		try
		{
			if (this.BufferedCount != 0)
			{
				if (!this.Cipher.IsValid())
				{
					throw new InvalidDataLengthException(StringTable.Get(1542156088));
				}
				if (b + this.BufferedCount > a.Length)
				{
					throw new InvalidDataLengthException(StringTable.Get(1542156254));
				}
				this.Cipher.ProcessBlock(this.Buffer, 0, this.Buffer, 0);
				Array.Copy(this.Buffer, 0, a, b, this.BufferedCount);
			}
			result = this.BufferedCount;
		}
		finally
		{
			this.Reset();
		}
		return result;
	}

	/// <summary>
	/// Zeroes the buffer so pending bytes do not stay in memory.
	/// </summary>
	public override void Reset()
	{
		Array.Clear(this.Buffer, 0, this.Buffer.Length);
		this.BufferedCount = 0;
		this.Cipher.Reset();
	}

	internal byte[] Buffer;

	internal int BufferedCount;

	internal bool IsFinal;

	internal ITransformer Cipher;
}

/// <summary>
/// Requires an engine in decrypt mode; the reported output size is the engine's block size less the
/// 10-byte minimum overhead that DecodeBlock enforces.
/// </summary>
internal sealed class Pkcs1Decryptor : IBlockProcessor, IDisposable
{
	public Pkcs1Decryptor(IAsymmetricEngine a)
	{
		if (a == null)
		{
			throw new ArgumentNullException();
		}
		if (a.IsForEncryption())
		{
			throw new NotSupportedException();
		}
		this.engine = a;
		this.blockBuffer = new byte[a.GetOutputSize()];
		this.inputSize = this.ComputeInputSize();
		this.outputSize = this.ComputeOutputSize();
	}

	private int ComputeInputSize()
	{
		return this.engine.GetInputSize();
	}

	private int ComputeOutputSize()
	{
		return this.engine.GetOutputSize() - 10;
	}

	public int GetInputSize()
	{
		return this.inputSize;
	}

	public int GetOutputSize()
	{
		return this.outputSize;
	}

	public int ProcessBlock(byte[] a, int b, int c, byte[] d, int e)
	{
		return this.DecodeBlock(a, b, c, d, e);
	}

	/// <summary>
	/// The engine output must start with byte 2 and have a zero separator at index 9 or later,
	/// which leaves at least 8 padding bytes. If no zero is found, FindSeparator returns -1, so
	/// num3 is 0 and the block is rejected. With a 128-byte block and the separator at 20, 107
	/// bytes from index 21 are copied to d.
	/// </summary>
	private int DecodeBlock(byte[] a, int b, int c, byte[] d, int e)
	{
		int num = this.engine.GetOutputSize();
		byte[] array = this.blockBuffer;
		this.engine.ProcessBlock(a, b, c, array, 0);
		byte b2 = array[0];
		bool flag = b2 != 2;
		int num2 = Pkcs1Decryptor.FindSeparator(b2, array, 0, num);
		int num3 = num2 + 1;
		// The non-short-circuit | evaluates both tests, and either failure throws the same
		// exception.
		if (flag | num3 < 10)
		{
			throw new InvalidOperationException(StringTable.Get(1542152798));
		}
		int count = num - num3;
		Buffer.BlockCopy(array, num3, d, e, count);
		return count;
	}

	/// <summary>
	/// Scans from c+1 up to c+d-1 for the first zero byte; index c is skipped as the type byte and
	/// the parameter a is not used.
	/// </summary>
	private static int FindSeparator(byte a, byte[] b, int c, int d)
	{
		for (int i = c + 1; i != c + d; i++)
		{
			if (b[i] == 0)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Disposes the engine once; later calls do nothing.
	/// </summary>
	public void Dispose()
	{
		if (this.engine != null)
		{
			this.engine.Dispose();
			this.engine = null;
		}
	}

	private IAsymmetricEngine engine;

	private byte[] blockBuffer;

	private readonly int inputSize;

	private readonly int outputSize;
}

/// <summary>
/// Each method asks the resolver from LicenseChecker for the value under a fixed key and casts it,
/// so a result of another boxed type throws InvalidCastException.
/// </summary>
internal static class DynamicLookup
{
	public static int ResolveIntOne()
	{
		return (int)LicenseChecker.GetResolver().Resolve(LicenseChecker.GetContext(), "JYoi,KnP59", null);
	}

	public static int ResolveIntTwo()
	{
		return (int)LicenseChecker.GetResolver().Resolve(LicenseChecker.GetContext(), "JT\\YXKnP59", null);
	}

	public static int ResolveIntThree()
	{
		return (int)LicenseChecker.GetResolver().Resolve(LicenseChecker.GetContext(), "JRlrUKnP59", null);
	}

	public static IntQuad ResolveEnum()
	{
		return (IntQuad)LicenseChecker.GetResolver().Resolve(LicenseChecker.GetContext(), "JW8$.KnP59", null);
	}
}

/// <summary>
/// Kind 10 variant wrapping an int.
/// </summary>
internal sealed class IntegerValue : VariantBase
{
	public IntegerValue() : base(10)
	{
	}

	public IntegerValue(int a) : this()
	{
		this.storedValue = a;
	}

	public int GetStoredValue()
	{
		return this.storedValue;
	}

	public void SetStoredValue(int a)
	{
		this.storedValue = a;
	}

	public override object GetValue()
	{
		return this.GetStoredValue();
	}

	/// <summary>
	/// The explicit casts are unchecked: a long 4294967297 stores 1 and a float 3.9 stores 3. Types
	/// not listed go through Convert.ToInt32, which rounds and throws OverflowException when the
	/// value is out of range.
	/// </summary>
	public override void SetValue(object a)
	{
		if (a is long)
		{
			this.SetStoredValue((int)((long)a));
			return;
		}
		if (a is ushort)
		{
			this.SetStoredValue((int)((ushort)a));
			return;
		}
		if (a is uint)
		{
			this.SetStoredValue((int)((uint)a));
			return;
		}
		if (a is ulong)
		{
			this.SetStoredValue((int)((ulong)a));
			return;
		}
		if (a is float)
		{
			this.SetStoredValue((int)((float)a));
			return;
		}
		if (a is double)
		{
			this.SetStoredValue((int)((double)a));
			return;
		}
		this.SetStoredValue(Convert.ToInt32(a));
	}

	public override VariantBase Clone()
	{
		IntegerValue integerValue = new IntegerValue();
		integerValue.SetStoredValue(this.storedValue);
		integerValue.SetTag(this.GetTag());
		return integerValue;
	}

	public override VariantBase CopyFrom(VariantBase a)
	{
		this.SetTag(a.GetTag());
		switch (a.GetKind())
		{
		case 1:
			this.SetStoredValue(((SByteVariant)a).GetSByte());
			break;
		case 3:
			this.SetStoredValue((int)(uint)((PointerValue)a).GetPointer());
			break;
		case 5:
			this.SetStoredValue(((Int16Variant)a).GetShort());
			break;
		case 7:
			this.SetStoredValue(((UInt16Variant)a).GetUInt16());
			break;
		case 11:
			this.SetStoredValue(Convert.ToInt32(((ObjectVariant)a).GetObject()));
			break;
		case 14:
			this.SetStoredValue((int)((UInt32Variant)a).GetUInt32());
			break;
		case 15:
			this.SetStoredValue(((ByteVariant)a).GetByte());
			break;
		case 16:
			this.SetStoredValue((int)((Int64Variant)a).GetInt64());
			break;
		case 17:
			this.SetStoredValue((int)((IntPtrVariant)a).GetIntPtr());
			break;
		case 19:
			// Booleans store 0 or 1.
			this.SetStoredValue(Convert.ToByte(((BooleanVariant)a).GetBoolean()));
			break;
		case 21:
			this.SetStoredValue(Convert.ToInt32(((EnumVariant)a).GetEnum()));
			break;
		case 22:
			this.SetStoredValue(Convert.ToInt32(((CharVariant)a).GetChar()));
			break;
		case 24:
			this.SetStoredValue((int)((UInt64Variant)a).GetUInt64());
			break;
		case 26:
			// Doubles are truncated toward zero, so -2.7 stores -2.
			this.SetStoredValue((int)((DoubleVariant)a).GetDouble());
			break;
		case 10:
			this.SetStoredValue(((IntegerValue)a).GetStoredValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	private int storedValue;
}

/// <summary>
/// Each ncrypt call returns a status code where 0 means success.
/// </summary>
internal static class NativeMethods
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.None)]
	public static extern uint NCryptFreeObject(IntPtr p0);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", CharSet = CharSet.None)]
	public static extern uint NCryptEncrypt(NativeMethods.SafeKeyHandle p0, [MarshalAs(UnmanagedType.LPArray)] byte[] p1, int p2, IntPtr p3, [MarshalAs(UnmanagedType.LPArray)] byte[] p4, int p5, out int p6, int p7);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(NativeMethods.SafeProviderHandle p0, IntPtr p1, string p2, IntPtr p3, out NativeMethods.SafeKeyHandle p4, [MarshalAs(UnmanagedType.LPArray)] byte[] p5, int p6, uint p7);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NativeMethods.SafeProviderHandle p0, string p1, uint p2);

	/// <summary>
	/// A nonzero status becomes an InvalidOperationException whose message is the code in decimal.
	/// </summary>
	public static void ThrowIfFailed(uint a)
	{
		if (a != 0u)
		{
			uint num = a;
			throw new InvalidOperationException(num.ToString());
		}
	}

	/// <summary>
	/// IsInvalid is overridden so only a zero handle is invalid; -1 is treated as a valid handle.
	/// ReleaseHandle reports success only when NCryptFreeObject returns 0.
	/// </summary>
	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.NCryptFreeObject(this.handle) == 0u;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.NCryptFreeObject(this.handle) == 0u;
		}
	}

	/// <summary>
	/// Six 4-byte fields in declared order, laid out sequentially by default: 24 bytes.
	/// </summary>
	public struct KeyBlobHeader
	{
		public uint Magic;

		public int Version;

		public int BitLength;

		public int Flags;

		public int Padding;

		public int Extra;
	}
}
