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
internal static partial class StringTable {
	private static LoadFlags flags;
	private static int seed;
	private static byte[] sharedKey;
	private static byte[] publicKeyToken;
	private static short entryKeyLength;
	private static ResourceStreamReader reader;
	private static int state;
	private static global::System.Collections.Concurrent.ConcurrentDictionary<int, string> cache;
	private static int tableKey;
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static StringTable() {
		int baseValue = 1031276057;
		int mixedValue = baseValue ^ -293305756;
		cache = new global::System.Collections.Concurrent.ConcurrentDictionary<int, string>();
		flags |= LoadFlags.Initialized;
		seed += ~-(-~~-~-(-~~(1001063130 - baseValue + mixedValue)));
	}
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal static string GetString(int id) {
		// Lock-free fast path. Only misses reach LoadString, which takes the lock.
		if (cache.TryGetValue(id, out string value)) {
			return value;
		}
		return LoadString(id, true);
	}
	// The same lookup under the name 014's copy of this table gave it; its callers use that name.
	internal static string Lookup(int id) => GetString(id);
	[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static string LoadString(int id, bool cacheResult) {
		int seedA = -636359927;
		int seedB = 1040703280 - seedA;
		int key;
		int nameBits;
		string result = null;
		bool checkCache = false;
		byte[] entryKey;
		int length;
		int entryFlags;
		int stateCopy;
		int expectedState;
		int check;
		byte[] data;
		byte[] token;
		while (true) {
			// Only on later passes, after an entry redirected to another id, is that new id tried
			// in the cache before touching the stream again.
			if (checkCache && cache.TryGetValue(id, out result)) {
				return result;
			}
			checkCache = true;
			// The stream position is shared, so seeking and reading an entry must stay under one
			// lock.
			lock (cache) {
				if (reader == null) {
					global::System.Reflection.Assembly executing = global::System.Reflection.Assembly.GetExecutingAssembly();
					global::System.Reflection.Assembly calling;
					try {
						calling = global::System.Reflection.Assembly.GetCallingAssembly();
					} catch (global::System.PlatformNotSupportedException) {
						calling = executing;
					}
					state |= seedA + -1979933792 - seedB;
					global::System.Reflection.Assembly source = executing;
					global::System.Text.StringBuilder nameBuilder = new global::System.Text.StringBuilder();
					nameBits = -206667695 - seedA ^ seedB;
					nameBuilder.Append((char)(byte)(nameBits >> 24)).Append((char)(byte)(nameBits >> 8)).Append((char)(byte)nameBits).Append((char)(byte)(nameBits >> 16));
					nameBits = (seedA ^ -614700476) + seedB;
					nameBuilder.Append((char)(byte)nameBits).Append((char)(byte)(nameBits >> 16)).Append((char)(byte)(nameBits >> 8)).Append((char)(byte)(nameBits >> 24));
					nameBits = 1040724345 - seedA - seedB;
					nameBuilder.Append((char)(byte)(nameBits >> 8)).Append((char)(byte)nameBits);
					global::System.IO.Stream stream = source.GetManifestResourceStream(nameBuilder.ToString());
					reader = new ResourceStreamReader(stream);
					short sharedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~-~~-~((1176010233 ^ seedA) + seedB)));
					if (sharedKeyLength == 0) {
						entryKeyLength = (short)(reader.ReadInt16() ^ (short)(-~-~~-(-~~(seedA + -1040689727 ^ seedB))));
					} else {
						sharedKey = reader.ReadBytes(sharedKeyLength);
					}
					calling = executing;
					global::System.Reflection.AssemblyName assemblyName = GetAssemblyName(calling);
					publicKeyToken = GetPublicKeyToken(assemblyName);
					key = seed;
					seed = 0;
					key ^= (1999024792 ^ seedA) + seedB;
					key ^= seedA + -54102998 - seedB;
					key ^= (-719278475 ^ seedA) + seedB;
					int seedCopy = key;
					int start = 0;
					int item = 0;
					int step = 0;
					IValueSource<int> enumerator = null;
					int mixed = 0;
					int accumulator = 0;
					start = seedCopy;
					int count = 0;
					mixed = start ^ seedA + 1710597159 - seedB;
					accumulator = mixed * ((1176226703 ^ seedA) + seedB) % (-1953802485 + seedA - seedB);
					step = 0;
					enumerator = null;
					count = accumulator;
					item = 0;
					step = 1981544279 - seedA + seedB;
					enumerator = ((ISequence<int>)new Ranges.RangeBuilder(1176232144 ^ seedA ^ seedB){spb = count}).GetEnumerator();
					try {
						while (enumerator.__n77c6dd98f114aca331b94cf9()) {
							item = enumerator.__nfac5cb85188e5513a751a5cb();
							accumulator ^= item - step;
							step -= accumulator + 3 >> 8;
						}
					} finally {
						enumerator?.__n2ad219001e89f9805a165f35();
					}
					key ^= 1041418338 - seedA - seedB + -~-~~-(-~~(seedA + -1040703585 + seedB));
					int accumulated = accumulator;
					key ^= ~-~-(-~-~~-~((seedA ^ -1816262310) - seedB));
					key = accumulated + key;
					tableKey = key;
					state = state & -772267966 + seedA + seedB ^ 1040710068 - seedA - seedB;
					if (((int)flags & -~-~~-(-~~((1176232131 ^ seedA) + seedB))) == 0) {
						state = 1040665254 - seedA ^ seedB;
					}
				} else {
					key = tableKey;
				}
				if (state == (seedA ^ -1176013592) - seedB) {
					return new string(new char[] {
						(char)(1981544250 - seedA + seedB),
						'0',
						(char)(seedA + -1981544074 - seedB)
					});
				}
				int position = id ^ -749521339 - seedA + seedB ^ key;
				position ^= -1907690543 + seedA - seedB;
				// Every read below depends on this seek; moving it out of the lock would let
				// threads read each other's entries.
				reader.GetStream().Position = position;
				if (sharedKey != null) {
					entryKey = sharedKey;
				} else {
					short keyLength;
					if (entryKeyLength == -1) {
						keyLength = (short)(reader.ReadInt16() ^ (seedA ^ 1176228265 ^ seedB) ^ position);
					} else {
						keyLength = entryKeyLength;
					}
					if (keyLength == 0) {
						entryKey = null;
					} else {
						entryKey = reader.ReadBytes(keyLength);
						for (int index = 0; index != entryKey.Length; index++) {
							entryKey[index] ^= (byte)(tableKey >> ((index & 3) << 3));
						}
					}
				}
				length = reader.ReadInt32() ^ position ^ -~-~-~~-~(-1033393354 - seedA - seedB) ^ key;
				// This length marks a redirect entry: four bytes name another id, and the loop
				// runs again for it.
				if (length == seedA + -1040703282 + seedB) {
					byte[] redirect = reader.ReadBytes(4);
					id = -1035719467 ^ seedA ^ seedB ^ key;
					id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
					continue;
				}
				stateCopy = state;
				expectedState = seedA + -1039095466 + seedB;
				entryFlags = length;
				check = stateCopy - 12;
				// The raw length word also carries the entry flags, so they are kept in entryFlags
				// before masking leaves the byte count.
				length &= 1309138735 - seedA - seedB;
				data = reader.ReadBytes(length);
				token = publicKeyToken;
			}
			break;
		}
		bool isNarrow = (entryFlags & (1713103056 ^ seedA) + seedB) != 0;
		bool isCompressed = (entryFlags & seedA + -907802338 - seedB) != 0;
		bool noCache = (entryFlags & (-1106780368 - seedA ^ seedB)) != 0;
		byte[] keyBytes = entryKey;
		byte[] buffer = data;
		int pos = 0;
		byte previous = 0;
		uint generator = 0;
		int bufferLength = 0;
		ushort bits = 0;
		byte current = 0;
		byte mask = 0;
		byte keyByte = 0;
		keyByte = keyBytes[1];
		bufferLength = buffer.Length;
		previous = (byte)(11 + bufferLength ^ 7 + keyByte);
		generator = (keyBytes[0] | (uint)keyBytes[2] << 8) + ((uint)previous << 3);
		bits = 0;
		pos = 0;
		while (pos < bufferLength) {
			if ((1 & pos) == 0) {
				generator = generator * (uint)(seedA + -1981330149 - seedB) + (uint)(1038439917 - seedA ^ seedB);
				bits = (ushort)(generator >> 16);
			}
			mask = (byte)bits;
			bits >>= 8;
			current = buffer[pos];
			buffer[pos] = (byte)(current ^ keyByte ^ previous + 3 ^ mask);
			pos = 1 + pos;
			previous = current;
		}
		data = buffer;
		if (token != null != (stateCopy != expectedState)) {
			for (int k = 0; k < length; k = 1 + k) {
				byte tokenByte = token[7 & k];
				tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
				data[k] = (byte)(data[k] ^ tokenByte);
			}
		}
		byte[] bytes;
		int charCount;
		if (!isCompressed) {
			bytes = data;
			charCount = length;
		} else {
			// A compressed entry starts with its expanded length in four bytes, stored in the
			// order bits 16-23, 24-31, 0-7, 8-15. The packed data start at offset 4.
			charCount = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
			bytes = new byte[charCount];
			Decompress(data, 4, bytes);
		}
		// Narrow entries hold one byte per char and are widened directly; all others are decoded
		// as UTF-16 little-endian.
		if (isNarrow && check == expectedState - 12) {
			char[] chars = new char[charCount];
			for (int ci = 0; ci < charCount; ci++) {
				chars[ci] = (char)bytes[ci];
			}
			result = new string(chars);
		} else {
			result = global::System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
		}
		check += -1040703153 + seedA + seedB + (check & 3) << 5;
		if (check != expectedState - 12 + ((seedA ^ -1176232111 ^ seedB) + (expectedState - 12 & 3) << 5)) {
			int numeric = id + length ^ 1041639848 - seedA - seedB ^ check & (1176239087 ^ seedA) + seedB;
			global::System.Text.StringBuilder formatBuilder = new global::System.Text.StringBuilder();
			nameBits = 1040703368 - seedA ^ seedB;
			formatBuilder.Append((char)(byte)nameBits);
			result = numeric.ToString(formatBuilder.ToString());
		}
		// Entries flagged not to be cached are decoded again on every request. Cached strings are
		// interned, so equal texts share one instance.
		if (!noCache && cacheResult) {
			result = global::System.String.Intern(result);
			cache[id] = result;
			// Once the cache holds a set number of entries, the stream and key material are
			// released under the same lock used for reading.
			if (cache.Count == (-1175980820 ^ seedA) - seedB) {
				bool lockTaken = false;
				global::System.Collections.Concurrent.ConcurrentDictionary<int, string> cacheLock = cache;
				try {
					global::System.Threading.Monitor.Enter(cacheLock, ref lockTaken);
					if (reader != null) {
						reader.Close();
						reader = null;
						sharedKey = null;
						publicKeyToken = null;
					}
				} finally {
					if (lockTaken) {
						global::System.Threading.Monitor.Exit(cacheLock);
					}
				}
			}
		}
		return result;
	}
	private static global::System.Reflection.AssemblyName GetAssemblyName(global::System.Reflection.Assembly assembly) {
		try {
			return assembly.GetName();
		} catch {
			return new global::System.Reflection.AssemblyName(assembly.FullName);
		}
	}
	private static byte[] GetPublicKeyToken(global::System.Reflection.AssemblyName assemblyName) {
		byte[] token = assemblyName.GetPublicKeyToken();
		// An empty token is treated like no token, so one null check covers both.
		if (token != null && token.Length == 0) {
			token = null;
		}
		return token;
	}
	/// <summary>
	/// Expands an LZ-style stream: each bit of a flag byte, lowest first, picks a literal byte (0)
	/// or a back-reference (1). Output stops once target is full, so its length must be known up
	/// front.
	/// </summary>
	private static void Decompress(byte[] source, int offset, byte[] target) {
		int written = 0;
		int flagMask = 128;
		int copyFrom;
		int flagByte = 0;
		int total = target.Length;
		while (written < total) {
			// flagMask starts at 128, so the first shift reaches 256 and loads the first flag byte
			// before any data is read.
			if ((flagMask <<= 1) == 256) {
				flagMask = 1;
				flagByte = source[offset++];
			}
			if ((flagByte & flagMask) != 0) {
				// A back-reference is two bytes: the top 6 bits of the first give the run minus 3
				// (3..66), and the low 10 bits of the pair give the distance (0..1023). For
				// example, 0x0C 0x05 gives run 6 and distance 5.
				int run = (source[offset] >> 2) + 3;
				int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
				offset += 2;
				copyFrom = written - distance;
				// A distance reaching before the start of output ends decoding early; the rest of
				// target stays zero.
				if (copyFrom < 0) {
					return;
				}
				// Copies byte by byte, so a distance shorter than the run repeats the last bytes;
				// for example, distance 1 and run 5 repeats one byte five times.
				while ((run = run - 1) >= 0 && written < total) {
					target[written++] = target[copyFrom++];
				}
			} else {
				target[written++] = source[offset++];
			}
		}
	}
	private sealed class ResourceStreamReader {
		private global::System.IO.Stream stream;
		private byte[] buffer;
		public ResourceStreamReader(global::System.IO.Stream stream) {
			this.stream = stream;
			buffer = new byte[4];
		}
		public global::System.IO.Stream GetStream() {
			return stream;
		}
		/// <summary>
		/// Both integer reads are little-endian.
		/// </summary>
		public short ReadInt16() {
			FillBuffer(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}
		public int ReadInt32() {
			FillBuffer(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}
		private static void ThrowEndOfStream() {
			throw new global::System.IO.EndOfStreamException();
		}
		/// <summary>
		/// Throws EndOfStreamException if the stream ends before count bytes arrive; a single byte
		/// goes through ReadByte.
		/// </summary>
		private void FillBuffer(int count) {
			int offset = 0;
			int read = 0;
			if (count == 1) {
				read = stream.ReadByte();
				if (read == -1) {
					ThrowEndOfStream();
				}
				buffer[0] = (byte)read;
				return;
			}
			do {
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0) {
					ThrowEndOfStream();
				}
				offset += read;
			} while (offset < count);
		}
		public void Close() {
			global::System.IO.Stream current = stream;
			stream = null;
			if (current != null) {
				current.Close();
			}
			buffer = null;
		}
		/// <summary>
		/// Unlike the integer reads, a short stream does not throw: the result is trimmed to the
		/// bytes actually read.
		/// </summary>
		public byte[] ReadBytes(int count) {
			if (count < 0) {
				throw new global::System.ArgumentOutOfRangeException();
			}
			byte[] result = new byte[count];
			int total = 0;
			do {
				int read = stream.Read(result, total, count);
				if (read == 0) {
					break;
				}
				total += read;
				count -= read;
			} while (count > 0);
			if (total != result.Length) {
				byte[] trimmed = new byte[total];
				global::System.Buffer.BlockCopy(result, 0, trimmed, 0, total);
				result = trimmed;
			}
			return result;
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
