using System.Runtime.InteropServices;
internal sealed class CacheOptions : FontLayout {
	private int? initialCapacity;
	private readonly int ttlSeconds;
	private readonly bool? sliding;
	private readonly int maxCapacity = 5839;
	private readonly TileSize layout = new TileSize(16, 16);
	/// <summary>
	/// base(builder) runs before this null check, so the base constructor receives a null builder
	/// first.
	/// </summary>
	internal CacheOptions(CacheOptionsBuilder builder) : base(builder) {
		if (builder == null) {
			throw new global::System.ArgumentNullException(StringTable.GetString(873887868));
		}
		// The builder's minimum capacity becomes the initial capacity; it stays settable after
		// construction.
		SetInitialCapacity(builder.GetMinCapacity());
		sliding = builder.GetSliding();
		ttlSeconds = builder.GetTtlSeconds();
		// Without an override, maxCapacity keeps its field default of 5839.
		if (builder.GetMaxCapacityOverride() != null) {
			maxCapacity = builder.GetMaxCapacityOverride().Value;
		}
	}
	public int? GetInitialCapacity() {
		return initialCapacity;
	}
	public void SetInitialCapacity(int? value) {
		initialCapacity = value;
	}
	public int GetTtlSeconds() {
		return ttlSeconds;
	}
	public bool? GetSliding() {
		return sliding;
	}
	public int GetMaxCapacity() {
		return maxCapacity;
	}
	public TileSize GetLayout() {
		return layout;
	}
	internal sealed class CacheOptionsBuilder : FontLayout.Builder {
		private object state;
		private object context;
		private object tag;
		private global::System.Collections.Generic.IReadOnlyList<CharStringReference> bindings;
		private object[] parameters;
		private int? minCapacity;
		private int? maxCapacityOverride;
		private int ttlSeconds;
		private TileSize layout;
		private bool? sliding;
		public CacheOptionsBuilder() {}
		public object GetState() {
			return state;
		}
		public void SetState(object value) {
			state = value;
		}
		public object GetContext() {
			return context;
		}
		public void SetContext(object value) {
			context = value;
		}
		public object GetTag() {
			return tag;
		}
		public void SetTag(object value) {
			tag = value;
		}
		public global::System.Collections.Generic.IReadOnlyList<CharStringReference> GetBindings() {
			return bindings;
		}
		public void SetBindings(global::System.Collections.Generic.IReadOnlyList<CharStringReference> value) {
			bindings = value;
		}
		public object[] GetParameters() {
			return parameters;
		}
		public void SetParameters(object[] value) {
			parameters = value;
		}
		public int? GetMinCapacity() {
			return minCapacity;
		}
		public void SetMinCapacity(int? value) {
			minCapacity = value;
		}
		public int? GetMaxCapacityOverride() {
			return maxCapacityOverride;
		}
		public void SetMaxCapacityOverride(int? value) {
			maxCapacityOverride = value;
		}
		public int GetTtlSeconds() {
			return ttlSeconds;
		}
		public void SetTtlSeconds(int value) {
			ttlSeconds = value;
		}
		public TileSize GetLayout() {
			return layout;
		}
		public void SetLayout(TileSize value) {
			layout = value;
		}
		public bool? GetSliding() {
			return sliding;
		}
		public void SetSliding(bool? value) {
			sliding = value;
		}
		public CacheOptions Build() {
			return new CacheOptions(this);
		}
	}
}
internal static class BinaryHelper {
	public static void WriteInt64BigEndian(this global::System.IO.Stream stream, long value) {
		WriteUInt32BigEndian(stream, (uint)value);
	}
	/// <summary>
	/// Most significant byte first: 0x12345678 is written as 12 34 56 78.
	/// </summary>
	public static void WriteUInt32BigEndian(this global::System.IO.Stream stream, uint value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 24),
			(byte)(value >> 16),
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 4);
	}
	public static void WriteInt32BigEndian(this global::System.IO.Stream stream, int value) {
		WriteUInt16BigEndian(stream, (ushort)value);
	}
	public static void WriteUInt16BigEndian(this global::System.IO.Stream stream, ushort value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 2);
	}
	/// <summary>
	/// The cast keeps the bit pattern, so this writes the same two bytes as WriteUInt16BigEndian.
	/// </summary>
	public static void WriteUInt16BigEndianSigned(this global::System.IO.Stream stream, ushort value) {
		WriteInt16BigEndian(stream, (short)value);
	}
	public static void WriteInt16BigEndian(this global::System.IO.Stream stream, short value) {
		byte[] bytes = new byte[] {
			(byte)(value >> 8),
			(byte)value
		};
		stream.Write(bytes, 0, 2);
	}
}
[System.Runtime.InteropServices.Guid("8D536CA1-0CCA-4956-A837-786963755584")]
internal sealed partial class ComWrapper3 : ComObjectBase {
	public ComWrapper3(nint handle) : base(handle) {}
	/// <summary>
	/// A zero handle converts to null rather than to a wrapper around nothing.
	/// </summary>
	public static explicit operator ComWrapper3(nint handle) {
		if (handle != global::System.IntPtr.Zero) {
			return new ComWrapper3(handle);
		}
		return null;
	}
	public NativeRecord GetPrimaryInterface() {
		NativeRecord result;
		ldg(out result);
		return result;
	}
	public int GetCount() {
		return ldn();
	}
	public int GetCapacity() {
		return ldo();
	}
	public int GetStride() {
		return ldp();
	}
	public int GetOffset() {
		return ldq();
	}
	public NativeRectangle GetSession() {
		return ldr();
	}
	public NativeBool GetDescriptor() {
		return lds();
	}
	public int GetFlags() {
		return ldt();
	}
	public ItemTag GetFormat() {
		ItemTag result;
		ldu(out result);
		return result;
	}
	public ComCursor GetCursor() {
		return ldw();
	}
}
internal struct ValueWrapper<T> : ICommandSink where T : struct, ICommandSink {
	private T inner;
	private TransformRecord record;
	/// <summary>
	/// Returns the marshaled size in bytes of the whole wrapper, inner value and record included.
	/// </summary>
	public int GetPriority() {
		return global::System.Runtime.InteropServices.Marshal.SizeOf<ValueWrapper<T>>(this);
	}
	/// <summary>
	/// The inner sink consumes the reader first; the record is captured from it only afterwards.
	/// </summary>
	public void Submit(BlockReader reader) {
		inner.Submit(reader);
		record = reader.sml;
	}
}
internal struct SizedRegion {
	private GpuBuffer origin;
	private int width;
	private int height;
	public SizedRegion(GpuBuffer origin, int width, int height) {
		this.origin = origin;
		this.width = width;
		this.height = height;
	}
	public GpuBuffer GetOrigin() {
		return origin;
	}
	public void SetOrigin(GpuBuffer value) {
		origin = value;
	}
	public int GetWidth() {
		return width;
	}
	public void SetWidth(int value) {
		width = value;
	}
	public int GetHeight() {
		return height;
	}
	public void SetHeight(int value) {
		height = value;
	}
}
internal sealed class Policy {
	private readonly global::System.Collections.Generic.IReadOnlyList<string> names;
	private readonly bool strict;
	private readonly bool caseSensitive;
	private readonly bool verbose;
	private readonly bool debug;
	private readonly ILogWriter resolver;
	public Policy(global::System.Collections.Generic.IReadOnlyList<string> names, bool strict, bool caseSensitive, bool verbose, bool debug, ILogWriter resolver) {
		this.names = names;
		this.strict = strict;
		this.caseSensitive = caseSensitive;
		this.verbose = verbose;
		this.debug = debug;
		this.resolver = resolver;
	}
	public global::System.Collections.Generic.IReadOnlyList<string> GetNames() {
		return names;
	}
	public bool IsStrict() {
		return strict;
	}
	public bool IsCaseSensitive() {
		return caseSensitive;
	}
	public bool IsVerbose() {
		return verbose;
	}
	public bool IsDebug() {
		return debug;
	}
	public ILogWriter GetResolver() {
		return resolver;
	}
}
internal sealed class OptionGroup {
	internal IntPoint origin;
	internal IntPoint target;
	internal IntPoint start;
	internal IntPoint end;
	internal double weight;
	internal PolyKind kind;
	internal EdgeSide mode;
	internal int row;
	internal int column;
	internal int depth;
	internal int index;
	internal OptionGroup left;
	internal OptionGroup right;
	internal OptionGroup up;
	internal OptionGroup down;
	internal OptionGroup next;
	internal OptionGroup previous;
	internal OptionGroup peer;
}
internal static class Descriptors {
	/// <summary>
	/// The four descriptors use consecutive codes, one apart, and share the same first string.
	/// </summary>
	public static readonly ErrorInfo FirstDescriptor = new ErrorInfo((ComInterface2)(-2005139455), StringTable.GetString(873901253), StringTable.GetString(873901346), StringTable.GetString(873901426), null);
	public static readonly ErrorInfo SecondDescriptor = new ErrorInfo((ComInterface2)(-2005139454), StringTable.GetString(873901253), StringTable.GetString(873901394), StringTable.GetString(873901491), null);
	public static readonly ErrorInfo ThirdDescriptor = new ErrorInfo((ComInterface2)(-2005139453), StringTable.GetString(873901253), StringTable.GetString(873901478), StringTable.GetString(873901553), null);
	public static readonly ErrorInfo FourthDescriptor = new ErrorInfo((ComInterface2)(-2005139452), StringTable.GetString(873901253), StringTable.GetString(873901520), StringTable.GetString(873898515), null);
}
internal struct HeaderCodec {
	public FixedBuffer Header;
	public global::System.Guid Identifier;
	public nint Pointer;
	public int Length;
	/// <summary>
	/// Copies only the header, leaving Identifier, Pointer and Length unchanged.
	/// </summary>
	internal void LoadHandle(ref HeaderCodec.HeaderData data) {
		Header.CopyFrom(ref data.Header);
	}
	internal void ReadFrom(ref HeaderCodec.HeaderData data) {
		Header.aafj(ref data.Header);
		Identifier = data.Identifier;
		Pointer = data.Pointer;
		Length = data.Length;
	}
	internal void WriteTo(ref HeaderCodec.HeaderData data) {
		Header.aafk(ref data.Header);
		data.Identifier = Identifier;
		data.Pointer = Pointer;
		data.Length = Length;
	}
	/// <summary>
	/// Sequential Unicode layout, so field order here fixes the marshaled form; reordering changes
	/// what native code sees.
	/// </summary>
	[global::System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = global::System.Runtime.InteropServices.CharSet.Unicode)]
	internal struct HeaderData {
		public FixedBuffer.FixedBufferLayout Header;
		public global::System.Guid Identifier;
		public nint Pointer;
		public int Length;
	}
}
internal sealed class DisposableTracker : ComBase {
	private global::System.Collections.Generic.List<object> items;
	public DisposableTracker() {}
	public int GetTrackedCount() {
		return items == null ? 0 : items.Count;
	}
	/// <summary>
	/// Walks from the end so RemoveAt never shifts unvisited items, and the most recently tracked
	/// item is released first. IDisposable items are disposed only when disposing is true. Every
	/// other item is passed to NativeMemory.aiqk either way.
	/// </summary>
	public void DisposeAll(bool disposing) {
		if (items == null) {
			return;
		}
		for (int index = items.Count - 1; index >= 0; index--) {
			object item = items[index];
			if (item is global::System.IDisposable disposable) {
				if (disposing) {
					disposable.Dispose();
				}
			} else {
				NativeMemory.aiqk((nint)item);
			}
			items.RemoveAt(index);
		}
		items.Clear();
	}
	/// <summary>
	/// The list is dropped afterwards; a later Track call creates a new one.
	/// </summary>
	protected override void ReleaseResources(bool disposeManagedResources) {
		DisposeAll(disposeManagedResources);
		items = null;
	}
	/// <summary>
	/// Accepts only IDisposable values or nint; any nint must also pass NativeMemory.aiqj with 16,
	/// or ArgumentException is thrown. Null and zero are returned without being tracked, and a
	/// value already tracked is not added twice.
	/// </summary>
	public T Track<T>(T value) {
		if (!(value is global::System.IDisposable) && !(value is nint)) {
			throw new global::System.ArgumentException(StringTable.GetString(873898600));
		}
		if (value is nint && !NativeMemory.aiqj((nint)(object)value, 16)) {
			throw new global::System.ArgumentException(StringTable.GetString(873898677));
		}
		if (!object.Equals(value, default(T))) {
			if (items == null) {
				items = new global::System.Collections.Generic.List<object>();
			}
			if (!items.Contains(value)) {
				items.Add(value);
			}
		}
		return value;
	}
	/// <summary>
	/// Does nothing, not even disposal, when nothing has ever been tracked. Otherwise the value is
	/// untracked, released and the caller's variable reset to default, even if it was not tracked.
	/// </summary>
	public void Release<T>(ref T value) {
		if (items != null) {
			Untrack(value);
			if (value is global::System.IDisposable disposable) {
				disposable.Dispose();
			} else {
				NativeMemory.aiqk((nint)(object)value);
			}
			value = default(T);
		}
	}
	public void Untrack<T>(T value) {
		if (items != null && items.Contains(value)) {
			items.Remove(value);
		}
	}
}
[System.Runtime.InteropServices.Guid("9D06DFFA-D1E5-4D07-83A8-1BB123F2F841")]
internal partial class NativeHandleBase : ComContext {
	protected internal NativeObjectHandle3 resource;
	public NativeHandleBase(nint handle) : base(handle) {}
	/// <summary>
	/// The resource is disposed only on managed disposal and then cleared, so a later GetResource
	/// fetches it again.
	/// </summary>
	protected override void Dispose(bool disposeManagedResources) {
		if (disposeManagedResources && resource != null) {
			resource.Dispose();
			resource = null;
		}
		base.Dispose(disposeManagedResources);
	}
	/// <summary>
	/// A zero handle converts to null rather than to a wrapper around nothing.
	/// </summary>
	public static explicit operator NativeHandleBase(nint handle) {
		if (handle != global::System.IntPtr.Zero) {
			return new NativeHandleBase(handle);
		}
		return null;
	}
	/// <summary>
	/// Fetched once through lhq and cached; later calls return the same instance.
	/// </summary>
	public NativeObjectHandle3 GetResource() {
		if (resource == null) {
			lhq(out resource);
		}
		return resource;
	}
}
/// <summary>
/// Each flag is a 32-bit int holding 0 or 1, packed on 4 bytes, so the struct is four ints in
/// declaration order.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
internal struct BoolFlags4 : System.IEquatable<BoolFlags4>, System.IFormattable {
	internal int firstBit;
	internal int secondBit;
	internal int thirdBit;
	internal int fourthBit;
	public BoolFlags4(bool value) {
		firstBit = value ? 1 : 0;
		secondBit = value ? 1 : 0;
		thirdBit = value ? 1 : 0;
		fourthBit = value ? 1 : 0;
	}
	public BoolFlags4(bool first, bool second, bool third, bool fourth) {
		firstBit = first ? 1 : 0;
		secondBit = second ? 1 : 0;
		thirdBit = third ? 1 : 0;
		fourthBit = fourth ? 1 : 0;
	}
	/// <summary>
	/// values must be non-null and hold exactly 4 entries; the implicit conversion from bool[]
	/// throws the same way.
	/// </summary>
	public BoolFlags4(bool[] values) {
		if (values == null) {
			throw new System.ArgumentNullException(StringTable.GetString(873905091));
		}
		if (values.Length != 4) {
			throw new System.ArgumentOutOfRangeException(StringTable.GetString(873905102), StringTable.GetString(873904181));
		}
		firstBit = values[0] ? 1 : 0;
		secondBit = values[1] ? 1 : 0;
		thirdBit = values[2] ? 1 : 0;
		fourthBit = values[3] ? 1 : 0;
	}
	public static readonly int SizeInBytes = NativeMemory.aipu<BoolFlags4>();
	public static readonly BoolFlags4 Empty = default;
	public static readonly BoolFlags4 First = new BoolFlags4(true, false, false, false);
	public static readonly BoolFlags4 Second = new BoolFlags4(false, true, false, false);
	public static readonly BoolFlags4 Third = new BoolFlags4(false, false, true, false);
	public static readonly BoolFlags4 Fourth = new BoolFlags4(false, false, false, true);
	public static readonly BoolFlags4 All = new BoolFlags4(true, true, true, true);
	public bool GetFirst() {
		return firstBit != 0;
	}
	public void SetFirst(bool value) {
		firstBit = value ? 1 : 0;
	}
	public bool GetSecond() {
		return secondBit != 0;
	}
	public void SetSecond(bool value) {
		secondBit = value ? 1 : 0;
	}
	public bool GetThird() {
		return thirdBit != 0;
	}
	public void SetThird(bool value) {
		thirdBit = value ? 1 : 0;
	}
	public bool GetFourth() {
		return fourthBit != 0;
	}
	public void SetFourth(bool value) {
		fourthBit = value ? 1 : 0;
	}
	[global::System.Runtime.CompilerServices.IndexerName("Item")]
	public bool this[int index] {
		get {
			switch (index) {
				case 0: {
					return GetFirst();
				}
				case 1: {
					return GetSecond();
				}
				case 2: {
					return GetThird();
				}
				case 3: {
					return GetFourth();
				}
				default: {
					throw new System.ArgumentOutOfRangeException(StringTable.GetString(873904244), StringTable.GetString(873904227));
				}
			}
		}
		set {
			switch (index) {
				case 0: {
					SetFirst(value);
					break;
				}
				case 1: {
					SetSecond(value);
					break;
				}
				case 2: {
					SetThird(value);
					break;
				}
				case 3: {
					SetFourth(value);
					break;
				}
				default: {
					throw new System.ArgumentOutOfRangeException(StringTable.GetString(873904311), StringTable.GetString(873904227));
				}
			}
		}
	}
	public bool[] ToBoolArray() {
		return new bool[] {
			GetFirst(),
			GetSecond(),
			GetThird(),
			GetFourth()
		};
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator ==(BoolFlags4 left, BoolFlags4 right) {
		return left.EqualsFlags(ref right);
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public static bool operator !=(BoolFlags4 left, BoolFlags4 right) {
		return !left.EqualsFlags(ref right);
	}
	public override string ToString() {
		return global::System.String.Format(global::System.Globalization.CultureInfo.CurrentCulture, StringTable.GetString(873904290), GetFirst(), GetSecond(), GetThird(), GetFourth());
	}
	public string ToString(string format, global::System.IFormatProvider formatProvider) {
		return global::System.String.Format(formatProvider, format, GetFirst(), GetSecond(), GetThird(), GetFourth());
	}
	/// <summary>
	/// Uses the stored ints directly. For All: ((1*397^1)*397^1)*397^1 = 62413560.
	/// </summary>
	public override int GetHashCode() {
		return ((firstBit * 397 ^ secondBit) * 397 ^ thirdBit) * 397 ^ fourthBit;
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool EqualsFlags(ref BoolFlags4 other) {
		return other.GetFirst() == GetFirst() && other.GetSecond() == GetSecond() && other.GetThird() == GetThird() && other.GetFourth() == GetFourth();
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
	public bool Equals(BoolFlags4 other) {
		return EqualsFlags(ref other);
	}
	public override bool Equals(object obj) {
		if (!(obj is BoolFlags4)) {
			return false;
		}
		BoolFlags4 other = (BoolFlags4)obj;
		return EqualsFlags(ref other);
	}
	public static implicit operator BoolFlags4(bool[] values) {
		return new BoolFlags4(values);
	}
	public static implicit operator bool[](BoolFlags4 value) {
		return value.ToBoolArray();
	}
	/// <summary>
	/// Reinterprets the raw bytes in place, which is only meaningful while Rectangle2 has the same
	/// size as four ints.
	/// </summary>
	public static unsafe implicit operator Rectangle2(BoolFlags4 value) {
		return *(Rectangle2*)&value;
	}
	/// <summary>
	/// Reinterprets the raw bytes in place, which is only meaningful while Rectangle2 has the same
	/// size as four ints.
	/// </summary>
	public static unsafe implicit operator BoolFlags4(Rectangle2 value) {
		return *(BoolFlags4*)&value;
	}
}
