using System.Runtime.InteropServices;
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
	// The same lookup under the two other names 024's callers use.
	internal static string lha(int id) => GetString(id);
	internal static string Get(int id) => GetString(id);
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
					System.Collections.Generic.IEnumerator<int> enumerator = null;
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
					enumerator = ((System.Collections.Generic.IEnumerable<int>)new Ranges.RangeBuilder(1176232144 ^ seedA ^ seedB){spb = count}).GetEnumerator();
					try {
						while (enumerator.MoveNext()) {
							item = enumerator.Current;
							accumulator ^= item - step;
							step -= accumulator + 3 >> 8;
						}
					} finally {
						enumerator?.Dispose();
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
