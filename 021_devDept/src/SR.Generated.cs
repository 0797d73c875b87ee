/// <summary>
/// Provides typed value cells for an evaluation stack, plus byte containers, an in-memory stream,
/// key derivation and keyed-hash helpers. Each StackValue subclass passes a fixed kind code to its
/// base constructor. Clone copies the payload and flags into a new cell. Assign first copies the
/// source's flags, then switches on the source's GetKind to convert its payload, and throws
/// ArgumentOutOfRangeException for any kind it does not list. ByteList and SecureBuffer store bytes
/// through per-index Encode/Decode and grow when Set writes past the end. MemoryBuffer keeps
/// absolute indices into one shared array and reports sizes and positions relative to its origin.
/// </summary>
internal sealed class ArrayValue : StackValue
{
	private System.Array array;

	public ArrayValue() : base(9)
	{

	}

	public System.Array GetArray()
	{
		return array;
	}

	public void SetArray(System.Array value)
	{
		array = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadValue()
	{
		return GetArray();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteValue(object value)
	{
		SetArray((System.Array)value);
	}

	/// <summary>
	/// The copy refers to the same System.Array instance, so element changes made through one cell
	/// are seen through the other.
	/// </summary>
	public override StackValue Clone()
	{
		ArrayValue copy = new ArrayValue();
		copy.SetArray(array);
		copy.SetFlags(GetFlags());
		return copy;
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		switch (source.GetKind())
		{
			// Kind 9 copies the array reference from another ArrayValue; kind 16 casts the boxed
			// object, which throws InvalidCastException if that object is not an array.
			case 9:
				SetArray(((ArrayValue)source).GetArray());
				break;
			case 16:
				SetArray((System.Array)((ObjectValue)source).GetValue());
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}
}
internal sealed partial class ByteList : System.IDisposable, ByteCollection
{
	/// <summary>
	/// Holds each byte in its encoded form. Get and Set apply Decode and Encode with the element's
	/// index, so raw list contents are not the logical values.
	/// </summary>
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();

	public ByteList()
	{

	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Count()
	{
		return bytes.Count;
	}

	public void Clear()
	{
		bytes.Clear();
	}

	public ByteCollection CreateEmpty()
	{
		return new ByteList();
	}

	/// <summary>
	/// After Dispose the list reference is null, so any later call on this instance throws
	/// NullReferenceException.
	/// </summary>
	public void Dispose()
	{
		Clear();
		bytes = null;
	}

	/// <summary>
	/// An index at or beyond Count makes the List indexer throw ArgumentOutOfRangeException; Get
	/// does not grow the list.
	/// </summary>
	public void Get(int index, out byte value)
	{
		value = Decode(bytes[index], index);
	}

	/// <summary>
	/// Writing past the end pads with encoded zeros, each encoded with its own position. With 2
	/// stored bytes and index 4, it appends Encode(0,2), then Encode(0,3), then Encode(value,4). An
	/// existing index is overwritten in place.
	/// </summary>
	public void Set(int index, ref byte value)
	{
		int count = bytes.Count;
		while (true)
		{
			if (count > index)
			{
				bytes[index] = Encode(value, index);
			}
			else if (count == index)
			{
				bytes.Add(Encode(value, count));
			}
			else
			{
				bytes.Add(Encode(0, count));
				count++;
				continue;
			}
			break;
		}
	}
}
internal sealed class Segment2
{
	public byte[] Data;

	public int Offset;

	public int End;

	/// <summary>
	/// Set to one tick after the current UTC time when the instance is created.
	/// </summary>
	public System.DateTime Stamp = System.DateTime.UtcNow.AddTicks(1L);

	public Segment2()
	{
        
	}
}
internal sealed class ShortValue : StackValue
{
	private short value;

	public ShortValue() : base(17)
	{

	}

	public short GetShort()
	{
		return value;
	}

	public void SetShort(short newValue)
	{
		value = newValue;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadValue()
	{
		return GetShort();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteValue(object newValue)
	{
		// Numeric casts here run unchecked, so out-of-range integers keep only their low 16 bits.
		// For example, int 70000 becomes 4464. Types not listed go through Convert.ToInt16, which
		// throws OverflowException instead.
		if (newValue is int)
		{
			SetShort((short)(int)newValue);
		}
		else if (newValue is long)
		{
			SetShort((short)(long)newValue);
		}
		else if (newValue is ushort)
		{
			SetShort((short)(ushort)newValue);
		}
		else if (newValue is uint)
		{
			SetShort((short)(uint)newValue);
		}
		else if (newValue is ulong)
		{
			SetShort((short)(ulong)newValue);
		}
		else if (newValue is float)
		{
			SetShort((short)(float)newValue);
		}
		else if (newValue is double)
		{
			SetShort((short)(double)newValue);
		}
		else
		{
			SetShort(System.Convert.ToInt16(newValue));
		}
	}

	public override StackValue Clone()
	{
		ShortValue copy = new ShortValue();
		copy.SetShort(value);
		copy.SetFlags(GetFlags());
		return copy;
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		// Most cases narrow with a plain cast and keep the low 16 bits. The boolean, enum and
		// object cases use Convert.ToInt16, which maps true to 1 and throws on out-of-range
		// values.
		switch (source.GetKind())
		{
			case 0:
				SetShort(System.Convert.ToInt16(((BooleanValue)source).GetValue()));
				break;
			case 18:
				SetShort((short)((ByteValue)source).GetValue());
				break;
			case 1:
				SetShort((short)((SByteValue)source).GetValue());
				break;
			case 17:
				SetShort(((ShortValue)source).GetShort());
				break;
			case 21:
				SetShort((short)((Int32Value)source).GetValue());
				break;
			case 10:
				SetShort((short)((Int64Value)source).GetValue());
				break;
			case 19:
				SetShort(System.Convert.ToInt16(((EnumOperand)source).GetEnumValue()));
				break;
			case 3:
				SetShort((short)((StringValue2)source).GetValue());
				break;
			case 8:
				SetShort((short)((UnsignedIntVariant)source).GetValue());
				break;
			case 23:
				SetShort((short)((UInt64Value)source).GetUInt64());
				break;
			case 22:
				SetShort((short)((DoubleValue)source).GetValue());
				break;
			case 13:
				SetShort((short)((BranchTarget)source).GetValue());
				break;
			case 12:
				SetShort((short)(int)((IntPtrValue)source).GetValue());
				break;
			case 16:
				SetShort(System.Convert.ToInt16(((ObjectValue)source).GetValue()));
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}
}
internal sealed class OptionNode : ConfigBase
{
	private string label;

	private bool isOptional;

	private bool isHidden;

	private MemberToken[] options;

	/// <summary>
	/// Both bounds start at -1 until SetMinimum or SetMaximum is called.
	/// </summary>
	private int minimum = -1;

	private int maximum = -1;

	public OptionNode()
	{

	}

	public string GetLabel()
	{
		return label;
	}

	public void SetLabel(string value)
	{
		label = value;
	}

	public bool GetIsOptional()
	{
		return isOptional;
	}

	public void SetIsOptional(bool value)
	{
		isOptional = value;
	}

	public bool GetIsHidden()
	{
		return isHidden;
	}

	public void SetIsHidden(bool value)
	{
		isHidden = value;
	}

	public MemberToken[] GetOptions()
	{
		return options;
	}

	public void SetOptions(MemberToken[] value)
	{
		options = value;
	}

	public int GetMinimum()
	{
		return minimum;
	}

	public void SetMinimum(int value)
	{
		minimum = value;
	}

	public int GetMaximum()
	{
		return maximum;
	}

	public void SetMaximum(int value)
	{
		maximum = value;
	}

	/// <summary>
	/// Returns the constant kind code 4 for every OptionNode.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public override byte Kind()
	{
		return 4;
	}
}
/// <summary>
/// Refers to one slot of an array by reference and index rather than holding a value. Reads and
/// writes go straight to the array, so other holders of the same array see the changes.
/// </summary>
internal sealed class ArrayElement : TypedValue
{
	private System.Array array;

	private long index;

	public ArrayElement() : base(20)
	{

	}

	public System.Array GetArray()
	{
		return array;
	}

	public void SetArray(System.Array value)
	{
		array = value;
	}

	public long GetIndex()
	{
		return index;
	}

	public void SetIndex(long value)
	{
		index = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object GetBoxed()
	{
		// Uses the long-index overload of Array.GetValue, which throws IndexOutOfRangeException
		// when the index is outside the array.
		return array.GetValue(index);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void SetBoxed(object value)
	{
		array.SetValue(value, index);
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		// Only another ArrayElement, kind 20, can be assigned. The array reference, index and
		// value type are taken from it.
		if (source.GetKind() == 20)
		{
			ArrayElement other = (ArrayElement)source;
			SetArray(other.GetArray());
			SetIndex(other.GetIndex());
			SetValueType(other.GetValueType());
		}
		else
		{
			throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}

	public override StackValue Clone()
	{
		ArrayElement copy = new ArrayElement();
		copy.SetArray(array);
		copy.SetIndex(index);
		copy.SetValueType(GetValueType());
		copy.SetFlags(GetFlags());
		return copy;
	}

	/// <summary>
	/// Compares the array by reference and the index by value. The cast throws InvalidCastException
	/// if other is not an ArrayElement.
	/// </summary>
	public override bool IsEqualTo(TypedValue other)
	{
		ArrayElement element = (ArrayElement)other;
		return GetIndex() == element.GetIndex() && GetArray() == element.GetArray();
	}
}
/// <summary>
/// Wraps Rfc2898DeriveBytes and switches to ManagedDeriveBytes with the same password, salt and
/// iteration count when the platform class fails.
/// </summary>
internal sealed class FallbackDeriveBytes : System.Security.Cryptography.DeriveBytes
{
	/// <summary>
	/// Shared by all instances. Once any construction or GetBytes call fails, every later instance
	/// skips Rfc2898DeriveBytes for the rest of the process.
	/// </summary>
	private static volatile bool useFallback;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Security.Cryptography.DeriveBytes inner;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly byte[] password;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly byte[] salt;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly int iterations;

	public FallbackDeriveBytes(byte[] passwordBytes, byte[] saltBytes, int iterationCount)
	{
		password = passwordBytes;
		salt = saltBytes;
		iterations = iterationCount;
		// Any exception from the platform constructor is swallowed. In that case, or when the flag
		// is already set, inner stays null and the managed class is used below.
		if (!useFallback)
		{
			try
			{
				inner = new System.Security.Cryptography.Rfc2898DeriveBytes(passwordBytes, saltBytes, iterationCount);
			}
			catch
			{
				useFallback = true;
			}
		}
		if (inner == null)
		{
			inner = new ManagedDeriveBytes(passwordBytes, saltBytes, iterationCount);
		}
	}

	public override byte[] GetBytes(int cb)
	{
		byte[] result = null;

		if (!useFallback)
		{
			try
			{
				// If the platform call throws, the flag is set and result stays null, which routes
				// into the managed branch below.
				result = inner.GetBytes(cb);
			}
			catch
			{
				useFallback = true;
			}
		}

		// The stored password, salt and iteration count are kept so a fresh ManagedDeriveBytes can
		// be built at this point. A new one is built on every call made while the flag is set.
		if (result == null)
		{
			inner = new ManagedDeriveBytes(password, salt, iterations);
			result = inner.GetBytes(cb);
		}

		return result;
	}

	public override void Reset()
	{
		// Resetting is not supported; any call throws NotSupportedException.
		throw new System.NotSupportedException();
	}
}
internal sealed class Counter
{
	private int total;

	public Counter()
	{

	}

	public int GetTotal()
	{
		return total;
	}

	public void SetTotal(int value)
	{
		total = value;
	}
}
internal sealed class NativeIntValue : StackValue
{
	private System.UIntPtr pointer;

	public NativeIntValue() : base(25)
	{

	}

	public System.UIntPtr GetPointer()
	{
		return pointer;
	}

	public void SetPointer(System.UIntPtr value)
	{
		pointer = value;
	}

	public override StackValue Clone()
	{
		NativeIntValue copy = new NativeIntValue();
		copy.SetPointer(pointer);
		copy.SetFlags(GetFlags());
		return copy;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadValue()
	{
		return GetPointer();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteValue(object value)
	{
		SetPointer((System.UIntPtr)value);
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		// Signed sources are widened through ulong, so a negative Int32 or Int64 is sign-extended.
		// For example, -1 becomes a pointer value with all bits set. Byte and StringValue2
		// payloads go through uint instead.
		switch (source.GetKind())
		{
			case 25:
				SetPointer(((NativeIntValue)source).GetPointer());
				break;
			case 18:
				SetPointer((System.UIntPtr)(uint)((ByteValue)source).GetValue());
				break;
			case 21:
				SetPointer((System.UIntPtr)(ulong)((Int32Value)source).GetValue());
				break;
			case 3:
				SetPointer((System.UIntPtr)(uint)((StringValue2)source).GetValue());
				break;
			case 8:
				SetPointer((System.UIntPtr)((UnsignedIntVariant)source).GetValue());
				break;
			case 10:
				SetPointer((System.UIntPtr)(ulong)((Int64Value)source).GetValue());
				break;
			case 23:
				SetPointer((System.UIntPtr)((UInt64Value)source).GetUInt64());
				break;
			case 16:
				SetPointer((System.UIntPtr)((ObjectValue)source).GetValue());
				break;
			case 13:
				SetPointer((System.UIntPtr)(ulong)((BranchTarget)source).GetValue());
				break;
			case 19:
				SetPointer(new System.UIntPtr(System.Convert.ToUInt64(((EnumOperand)source).GetEnumValue())));
				break;
			case 22:
				SetPointer((System.UIntPtr)(ulong)((DoubleValue)source).GetValue());
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}
}
[Marker]
internal struct IntHolder
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	public readonly int Value;

	public IntHolder(int value)
	{
		Value = value;
	}
}
/// <summary>
/// A seekable byte stream over one array. Fields origin, position, length and capacity are absolute
/// indices into buffer. Length, ReadPosition and SetPosition work relative to origin.
/// </summary>
internal sealed class MemoryBuffer : IByteSource, System.IDisposable
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private byte[] buffer;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int origin;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int position;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int length;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int capacity;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool expandable;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool writable;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool isOpen;

	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool disposed;

	public MemoryBuffer() : this(0)
	{

	}

	/// <summary>
	/// Only this constructor, and the default one that calls it with 0, create a buffer that can
	/// grow. The other constructors leave expandable false.
	/// </summary>
	public MemoryBuffer(int initialCapacity)
	{
		if (initialCapacity < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		buffer = new byte[initialCapacity];
		capacity = initialCapacity;
		expandable = true;
		writable = true;
		origin = 0;
		isOpen = true;
	}

	public MemoryBuffer(byte[] data) : this(data, true)
	{

	}

	/// <summary>
	/// Wraps the caller's array without copying it. The whole array counts as content and position
	/// starts at 0.
	/// </summary>
	public MemoryBuffer(byte[] data, bool canWrite)
	{
		if (data == null)
		{
			throw new System.ArgumentNullException();
		}
		buffer = data;
		length = (capacity = data.Length);
		writable = canWrite;
		origin = 0;
		isOpen = true;
	}

	public MemoryBuffer(byte[] data, int index, int count) : this(data, index, count, true)
	{

	}

	/// <summary>
	/// Exposes a window of the caller's array. For data of length 10, index 2 and count 5: origin
	/// and position become 2, length and capacity become 7, and Length() reports 5.
	/// </summary>
	public MemoryBuffer(byte[] data, int index, int count, bool canWrite)
	{
		if (data == null)
		{
			throw new System.ArgumentNullException();
		}
		if (index < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (data.Length - index < count)
		{
			throw new System.ArgumentException();
		}
		buffer = data;
		position = (origin = index);
		capacity = (length = index + count);
		writable = canWrite;
		expandable = false;
		isOpen = true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override bool CanRead()
	{
		return isOpen;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override bool CanSeek()
	{
		return isOpen;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override bool CanWrite()
	{
		return writable;
	}

	/// <summary>
	/// Only a disposing call closes the stream. The array stays referenced, so GetBuffer and
	/// ToArray, which skip the isOpen check, still work afterwards.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
			{
				isOpen = false;
				writable = false;
				expandable = false;
			}
			disposed = true;
		}
	}

	/// <summary>
	/// A negative required value means an int overflow in the caller and raises IOException. The
	/// new capacity is the largest of required, 256 and twice the current capacity: capacity 300
	/// needing 301 grows to 600, and capacity 0 needing 10 grows to 256. Returns true only when it
	/// reallocated.
	/// </summary>
	private bool EnsureCapacity(int required)
	{
		if (required < 0)
		{
			throw new System.IO.IOException();
		}
		if (required > capacity)
		{
			int newCapacity = required;
			if (newCapacity < 256)
			{
				newCapacity = 256;
			}
			if (newCapacity < capacity * 2)
			{
				newCapacity = capacity * 2;
			}
			SetCapacity(newCapacity);
			return true;
		}
		return false;
	}

	public override void Flush()
	{

	}

	internal byte[] GetBuffer()
	{
		return buffer;
	}

	/// <summary>
	/// Both values are absolute indices into the array from GetBuffer, not offsets from origin.
	/// </summary>
	internal void GetBounds(out int start, out int end)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		start = origin;
		end = length;
	}

	internal int GetCursor()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		return position;
	}

	public int Advance(int count)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		// Moves by at most the bytes left before length. A negative count, or a position already
		// past length, moves nothing and returns 0.
		int available = length - position;
		if (available > count)
		{
			available = count;
		}
		if (available < 0)
		{
			available = 0;
		}
		position += available;
		return available;
	}

	public int GetRemainingCapacity()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		return capacity - origin;
	}

	/// <summary>
	/// Throws when the buffer cannot grow or when the value would cut off existing content.
	/// </summary>
	public void SetCapacity(int value)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (value != capacity)
		{
			if (!expandable)
			{
				throw new System.Exception();
			}
			if (value < length)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			if (value > 0)
			{
				byte[] array = new byte[value];
				if (length > 0)
				{
					// Copies from index 0 rather than origin, so every absolute index stays valid
					// in the new array. A fresh array is zero-filled, which lets writers skip
					// clearing gaps.
					System.Buffer.BlockCopy(buffer, 0, array, 0, length);
				}
				buffer = array;
			}
			else
			{
				buffer = null;
			}
			capacity = value;
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override long Length()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		// The content length, which excludes the bytes before origin.
		return length - origin;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override long ReadPosition()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		return position - origin;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void SetPosition(long value)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (value < 0L)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (value > 2147483647L)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		// The value is added to origin, so 0 means the start of the window, not the start of the
		// array.
		position = origin + (int)value;
	}

	public override int Read(byte[] destination, int offset, int count)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (destination == null)
		{
			throw new System.ArgumentNullException();
		}
		if (offset < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (destination.Length - offset < count)
		{
			throw new System.ArgumentException();
		}
		// Copies at most the bytes between position and length. Returns 0 when position is at or
		// beyond the end.
		int available = length - position;
		if (available > count)
		{
			available = count;
		}
		if (available <= 0)
		{
			return 0;
		}
		// Copies of 8 bytes or fewer use a backward byte loop; larger ones use Buffer.BlockCopy.
		if (available <= 8)
		{
			int i = available;
			while (true)
			{
				i--;
				if (i < 0)
				{
					break;
				}
				destination[offset + i] = buffer[position + i];
			}
		}
		else
		{
			System.Buffer.BlockCopy(buffer, position, destination, offset, available);
		}
		position += available;
		return available;
	}

	public override int ReadByte()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (position >= length)
		{
			return -1;
		}
		return (int)buffer[position++];
	}

	public override long Seek(long offset, int origin)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (offset > 2147483647L)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		// Origins 0, 1 and 2 measure from the window start, the current position and the end. A
		// target before origin throws IOException, but a target beyond the end is allowed.
		switch (origin)
		{
			case 0:
				if (offset < 0L)
				{
					throw new System.IO.IOException();
				}
				position = this.origin + (int)offset;
				break;
			case 1:
				if (offset + (long)position < (long)this.origin)
				{
					throw new System.IO.IOException();
				}
				position += (int)offset;
				break;
			case 2:
				if ((long)length + offset < (long)this.origin)
				{
					throw new System.IO.IOException();
				}
				position = length + (int)offset;
				break;
			default:
				throw new System.ArgumentException();
		}
		// Returns the absolute index, which differs from ReadPosition when origin is not 0.
		return (long)position;
	}

	public override void SetLength(long value)
	{
		if (!writable)
		{
			throw new System.Exception();
		}
		if (value > 2147483647L)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (value < 0L || value > (long)(2147483647 - origin))
		{
			throw new System.ArgumentOutOfRangeException();
		}
		int newLength = origin + (int)value;
		// When the length grows without a reallocation, the old bytes between length and newLength
		// are zeroed. A reallocated array is already zero. Position is then clamped so it never
		// exceeds the new end.
		if (!EnsureCapacity(newLength) && newLength > length)
		{
			System.Array.Clear(buffer, length, newLength - length);
		}
		length = newLength;
		if (position > newLength)
		{
			position = newLength;
		}
	}

	public byte[] ToArray()
	{
		// Returns a new array with only the bytes from origin to length.
		byte[] array = new byte[length - origin];
		System.Buffer.BlockCopy(buffer, origin, array, 0, length - origin);
		return array;
	}

	public override void Write(byte[] source, int offset, int count)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (!writable)
		{
			throw new System.Exception();
		}
		if (source == null)
		{
			throw new System.ArgumentNullException();
		}
		if (offset < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (source.Length - offset < count)
		{
			throw new System.ArgumentException();
		}
		// A negative end means position plus count overflowed an int.
		int end = position + count;
		if (end < 0)
		{
			throw new System.IO.IOException();
		}
		if (end > length)
		{
			// A gap exists when Seek moved past the end. It must be zeroed unless EnsureCapacity
			// just allocated a fresh array. A buffer that cannot grow throws from SetCapacity once
			// end exceeds capacity.
			bool clearGap = position > length;
			if (end > capacity && EnsureCapacity(end))
			{
				clearGap = false;
			}
			if (clearGap)
			{
				System.Array.Clear(buffer, length, end - length);
			}
			length = end;
		}
		if (count <= 8)
		{
			int i = count;
			while (true)
			{
				i--;
				if (i < 0)
				{
					break;
				}
				buffer[position + i] = source[offset + i];
			}
		}
		else
		{
			System.Buffer.BlockCopy(source, offset, buffer, position, count);
		}
		// Position ends just after the written bytes, and length has already been raised to cover
		// them.
		position = end;
	}

	public override void WriteByte(byte value)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (!writable)
		{
			throw new System.Exception();
		}
		// Same gap and growth handling as Write, for one byte. Only the bytes before position are
		// cleared, because position itself is written next.
		if (position >= length)
		{
			int end = position + 1;
			bool clearGap = position > length;
			if (end >= capacity && EnsureCapacity(end))
			{
				clearGap = false;
			}
			if (clearGap)
			{
				System.Array.Clear(buffer, length, position - length);
			}
			length = end;
		}
		buffer[position++] = value;
	}

	public void WriteTo(System.IO.Stream stream)
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		if (stream == null)
		{
			throw new System.ArgumentNullException();
		}
		// Writes only the window from origin to length.
		stream.Write(buffer, origin, length - origin);
	}

	internal int ReadLittleEndianInt32()
	{
		if (!isOpen)
		{
			throw new System.Exception();
		}
		int end;
		// Position advances by 4 before the bounds check. On overrun it is set to length and the
		// method throws, so a failed read still consumes the remaining bytes.
		position = end = position + 4;
		int next = end;
		if (next > length)
		{
			position = length;
			throw new System.Exception();
		}
		// Byte order used: byte 0 fills bits 0 to 7, byte 3 bits 8 to 15, byte 1 bits 16 to 23,
		// and byte 2 bits 24 to 31.
		return (int)buffer[next - 1] << 8 | (int)buffer[next - 3] << 16 | (int)buffer[next - 4] | (int)buffer[next - 2] << 24;
	}
}
internal sealed class IntegerTagValue : TaggedValueBase
{
	private int tag;

	public IntegerTagValue() : base(15)
	{

	}

	public int GetTag()
	{
		return tag;
	}

	public void SetTag(int value)
	{
		tag = value;
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		// Only another IntegerTagValue, kind 15, can be assigned; any other kind throws.
		if (source.GetKind() == 15)
		{
			SetTag(((IntegerTagValue)source).GetTag());
		}
		else
		{
			throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}

	public override StackValue Clone()
	{
		IntegerTagValue copy = new IntegerTagValue();
		copy.SetTag(tag);
		copy.SetFlags(GetFlags());
		return copy;
	}
}
/// <summary>
/// Each method passes the same arguments to the shared source's Resolve and casts the boxed result.
/// A result of another type throws InvalidCastException.
/// </summary>
internal static class ReflectionHelpers
{
	public static int ReadIntA()
	{
		return (int)EmbeddedResources.GetSharedSource().Resolve(EmbeddedResources.GetResourceStream(), "", null);
	}

	public static int ReadIntB()
	{
		return (int)EmbeddedResources.GetSharedSource().Resolve(EmbeddedResources.GetResourceStream(), "", null);
	}

	public static int ReadIntC()
	{
		return (int)EmbeddedResources.GetSharedSource().Resolve(EmbeddedResources.GetResourceStream(), "", null);
	}

	public static Handle ReadHandle()
	{
		return (Handle)EmbeddedResources.GetSharedSource().Resolve(EmbeddedResources.GetResourceStream(), "", null);
	}
}
internal static class SignatureVerifier
{
	private static RsaEngine engine;

	private static bool initialized;

	private static readonly BigNumber exponent = BigNumber.FromUInt64(65537uL);

	private static readonly byte[] modulus = LoadModulus();

	private static readonly object syncRoot = new object();

	/// <summary>
	/// Double-checked lock: the first check avoids taking the lock once the engine exists, and the
	/// second check stops two threads that both passed the first from building it twice.
	/// </summary>
	private static void EnsureInitialized()
	{
		if (initialized)
		{
			return;
		}
		System.Threading.Monitor.Enter(syncRoot);
		try
		{
			if (initialized)
			{
				return;
			}
			BigNumber modulusNumber = new BigNumber(1, modulus);
			// The engine is built from the modulus field and the fixed exponent 65537.
			PrivateKeyParams keyParams = new PrivateKeyParams(false, modulusNumber, exponent);
			engine = new RsaEngine(true, keyParams, false);
			initialized = true;
		}
		finally
		{
			System.Threading.Monitor.Exit(syncRoot);
		}
	}

	private static byte[] LoadModulus()
	{
		return null;
	}

	public static bool Verify(object value, byte[] signature, ulong seed)
	{
		// A null signature or null value returns false before the engine is initialized.
		if (signature == null)
		{
			return false;
		}
		if (value == null)
		{
			return false;
		}
		EnsureInitialized();
		// Encodes the value with the same seed and engine, then compares byte for byte. Arrays of
		// different lengths never match.
		byte[] expected = ObjectEncoder.Encode(value, seed, engine, null);
		return BytesEqual(signature, expected);
	}

	private static bool BytesEqual(byte[] left, byte[] right)
	{
		if (left.Length != right.Length)
		{
			return false;
		}
		for (int i = 0; i < left.Length; i++)
		{
			if (left[i] != right[i])
			{
				return false;
			}
		}
		return true;
	}

	public static byte[] ComputeHash(object[] values, byte[] key, ulong seed)
	{
		if (values == null)
		{
			throw new System.ArgumentNullException(StringResolver.Lookup(966135676));
		}
		if (key == null)
		{
			throw new System.ArgumentNullException(StringResolver.Lookup(966135671));
		}
		byte[] array;
		using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
		{
			// Each value is serialized and appended in array order, so the hash depends on both
			// the order and the contents.
			foreach (object item in values)
			{
				byte[] chunk = ObjectEncoder.Serialize(item);

				memoryStream.Write(chunk, 0, chunk.Length);
			}
			array = memoryStream.ToArray();
		}
		// The seed is reinterpreted as a signed long with the same bits before the keyed hash is
		// computed over the concatenated bytes.
		KeyedHash hash = new KeyedHash(array, (long)((ulong)seed));
		return hash.Compute(key);
	}
}
internal sealed class StringValue : StackValue
{
	private string text;

	public StringValue() : base(7)
	{

	}

	public string GetText()
	{
		return text;
	}

	public void SetText(string value)
	{
		text = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override object ReadValue()
	{
		return GetText();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void WriteValue(object value)
	{
		SetText((string)value);
	}

	public override StackValue Assign(StackValue source)
	{
		SetFlags(source.GetFlags());
		// Accepts another StringValue, or an ObjectValue whose payload is a string or null. Any
		// other payload throws InvalidCastException.
		switch (source.GetKind())
		{
			case 7:
				SetText(((StringValue)source).GetText());
				break;
			case 16:
				SetText((string)((ObjectValue)source).GetValue());
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}

		return this;
	}

	public override StackValue Clone()
	{
		StringValue copy = new StringValue();
		copy.SetText(text);
		copy.SetFlags(GetFlags());
		return copy;
	}
}
/// <summary>
/// Keeps bytes in a SecureString, one character per byte, so they are never held as a plain managed
/// byte array. SecureString has a fixed limit of 65,536 characters, which caps Count.
/// </summary>
internal sealed class SecureBuffer : System.IDisposable, ByteCollection
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private System.Security.SecureString secure = new System.Security.SecureString();

	public SecureBuffer()
	{

	}

	[System.Runtime.CompilerServices.SpecialName]
	public int Count()
	{
		return secure.Length;
	}

	public ByteCollection CreateEmpty()
	{
		return new SecureBuffer();
	}

	public void Get(int index, out byte value)
	{
		// Unlike ByteList, out-of-range indices are rejected explicitly before any unmanaged
		// memory is allocated.
		if (index < 0 || index >= Count())
		{
			throw new System.ArgumentOutOfRangeException();
		}
		System.IntPtr intPtr = System.IntPtr.Zero;
		char symbol = '\0';
		try
		{
			// Copies the whole string into unmanaged memory and reads the 16-bit character at byte
			// offset index times 2.
			intPtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(secure);
			symbol = (char)System.Runtime.InteropServices.Marshal.ReadInt16(intPtr, index * 2);
			value = Decode(symbol, index);
		}
		finally
		{
			// The local character is passed to SharedScratch.WipeChar, and the unmanaged copy is
			// zeroed and freed, even if decoding throws.
			SharedScratch.WipeChar(ref symbol);
			if (intPtr != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
			}
		}
	}

	public void Set(int index, ref byte value)
	{
		int count = secure.Length;
		// Writing past the end pads with encoded zeros, the same way ByteList does.
		while (true)
		{
			if (count > index)
			{
				secure.SetAt(index, Encode(value, index));
			}
			else if (count == index)
			{
				secure.AppendChar(Encode(value, count));
			}
			else
			{
				secure.AppendChar(Encode(0, count));
				count++;
				continue;
			}
			break;
		}
	}

	private static char Encode(byte value, int index)
	{
		// Shifts the byte up by one and ignores the index. For example, byte 0 becomes character 1
		// and byte 255 becomes character 256. Decode reverses the shift.
		return (char)((int)value + 1);
	}

	private static byte Decode(char value, int index)
	{
		return (byte)((int)value - 1);
	}

	public void Clear()
	{
		secure.Clear();
	}

	public void Dispose()
	{
		// After Dispose the field is null, so any later call throws NullReferenceException.
		secure.Dispose();
		secure = null;
	}
}
/// <summary>
/// Computes HMAC over the digest. It keeps precomputed inner and outer pad states so each message
/// only needs Update and Finish.
/// </summary>
internal sealed class HmacState
{
	private readonly int hashSize;

	private readonly int blockSize;

	private Sha1Hasher innerState;

	private Sha1Hasher outerState;

	private readonly byte[] inputPad;

	private readonly byte[] outputPad;

	private readonly Sha1Hasher digest = new Sha1Hasher();

	public HmacState()
	{
		hashSize = digest.GetHashSize();
		blockSize = digest.GetBlockSize();
		inputPad = new byte[blockSize];
		// outputPad holds the outer pad block followed by room for the inner hash, so one buffer
		// feeds the outer digest.
		outputPad = new byte[blockSize + hashSize];
	}

	public void Initialize(byte[] key)
	{
		digest.Reset();
		int i = key.Length;
		// A key longer than one block is first hashed, and that hash is used as the key. Shorter
		// keys are copied and zero-padded to the block size.
		if (i > blockSize)
		{
			digest.Update(key, 0, i);
			digest.TryComputeHash(inputPad, 0);
			i = hashSize;
		}
		else
		{
			System.Array.Copy(key, 0, inputPad, 0, i);
		}
		System.Array.Clear(inputPad, i, blockSize - i);
		System.Array.Copy(inputPad, 0, outputPad, 0, blockSize);
		// XOR with 54 (0x36) and 92 (0x5C) produces the standard HMAC inner and outer pads.
		XorPad(inputPad, blockSize, 54);
		XorPad(outputPad, blockSize, 92);
		// The outer state is cloned before the inner pad is fed in, so it holds only the outer pad
		// block.
		outerState = digest.Clone();
		outerState.Update(outputPad, 0, blockSize);
		digest.Update(inputPad, 0, inputPad.Length);
		// Saves the state after the inner pad so Finish can restore it for the next message with
		// the same key.
		innerState = digest.Clone();
	}

	public int GetHashSize()
	{
		return hashSize;
	}

	public void Update(byte[] input, int offset, int count)
	{
		digest.Update(input, offset, count);
	}

	public int Finish(byte[] output, int offset)
	{
		// Writes the inner hash after the outer pad, then restores the outer state and hashes that
		// inner result to produce the final output.
		digest.TryComputeHash(outputPad, blockSize);
		digest.CopyFrom(outerState);
		digest.Update(outputPad, blockSize, digest.GetHashSize());
		int result = digest.TryComputeHash(output, offset);
		// Zeroes the inner hash in the pad buffer and restores the inner state. Further Update
		// calls then start a new message under the same key without calling Initialize again.
		System.Array.Clear(outputPad, blockSize, hashSize);
		digest.CopyFrom(innerState);
		return result;
	}

	private static void XorPad(byte[] pad, int count, byte value)
	{
		for (int i = 0; i < count; i++)
		{
			pad[i] = (byte)((int)pad[i] ^ (int)value);
		}
	}
}
