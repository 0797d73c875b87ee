/*
 * Returns strings by integer key from an encoded table stored as a manifest resource of this
 * assembly, and caches the results. Lookup takes the cache's lock and calls Decode on a miss. The
 * first Decode opens the resource, reads its key settings and derives a stream seed. Each decode
 * then maps the key to a stream position, unmasks the entry, optionally decompresses it and builds
 * the string. Stack inspection of the caller, in both the static constructor and Decode, feeds
 * state values that change what Decode returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal static class StringTable
{
	/// <summary>
	/// Per-entry key length, used when no shared key exists; the value -1 means each entry stores
	/// its own length.
	/// </summary>
	private static short fixedKeyLength;

	/// <summary>
	/// Public key token of the assembly, or null when the assembly is unsigned; Decode uses it for
	/// an extra XOR layer.
	/// </summary>
	private static byte[] publicKeyToken;

	/// <summary>
	/// Bit flags recording how the static constructor classified its caller.
	/// </summary>
	private static DecodeFlags callerFlags;

	private static byte[] sharedKey;

	private static Dictionary<int, string> cache;

	/// <summary>
	/// Seed fixed during the first setup. It selects each entry's stream position and masks the
	/// per-entry keys.
	/// </summary>
	private static int streamSeed;

	/// <summary>
	/// Accumulates the results of the caller checks; particular values switch Decode to a fixed
	/// fallback string or a numeric result.
	/// </summary>
	private static int state;

	private static BinaryStreamReader reader;

	/// <summary>
	/// Offset produced by the static constructor, which the first setup in Decode reads and then
	/// zeroes.
	/// </summary>
	private static int callerOffset;

	/// <summary>
	/// NoInlining keeps this method in its own stack frame, which the frame-walking checks count
	/// on.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static StringTable()
	{
		int seed = 301617336;
		int bias = -323485461 - seed;
		cache = new Dictionary<int, string>((seed ^ 884484731) + bias);

		var frameIndex = 2;
		// Skips two frames and takes the first remaining one. If the trace is that short, it falls
		// back to frame 1 of a full trace.
		var stackTrace = new StackTrace(frameIndex, false);
		frameIndex -= 2;

		var stackFrame = stackTrace.GetFrame(frameIndex);
		var callerIndex = frameIndex;
		if (stackFrame == null)
		{
			stackTrace = new StackTrace();
			callerIndex = 1;
			stackFrame = stackTrace.GetFrame(callerIndex);
		}

		var offset = -~~-~-~-(-~~(seed + -222021828 - bias)) ^ ~-~-(-~~-~(612516510 - seed + bias));

		var method = stackFrame != null ? stackFrame.GetMethod() : null;
		if (stackFrame != null)
			offset ^= -~~-(-~~-(-~~(637624187 + seed ^ bias)));

		var declaringType = method != null ? method.DeclaringType : null;
		// A call through RuntimeMethodHandle counts as a reflection caller, and a frame with no
		// declaring type is judged by the next frame's assembly. Any other caller is marked
		// ManagedCaller.
		if (declaringType == typeof(RuntimeMethodHandle))
		{
			offset ^= (-884481054 ^ seed) - bias + frameIndex;
			callerFlags |= DecodeFlags.ReflectionCaller;
		}
		else if (declaringType == null)
		{
			if (IsFrameworkCaller(stackTrace, callerIndex))
			{
				offset ^= ~-~-(-~~-~(seed + 323461422 + bias)) - frameIndex;
				callerFlags = DecodeFlags.ManagedCaller | callerFlags;
			}
			else
			{
				callerFlags |= DecodeFlags.UntrustedCaller;
				offset ^= -~~-~-~-~((-884518974 ^ seed) - bias);
			}
		}
		else
		{
			offset ^= ~-(-~~-~-~(926704354 - seed ^ bias)) - frameIndex;
			callerFlags = DecodeFlags.ManagedCaller | callerFlags;
		}

		// Added to any existing value.
		callerOffset = offset + callerOffset;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string Lookup(int key)
	{
		// Decode reads and writes the static reader, keys and cache without a lock of its own, so
		// it relies on this monitor.
		var locked = cache;
		Monitor.Enter(locked);
		try
		{
			string value;
			if (cache.TryGetValue(key, out value))
				return value;

			// Lookup always asks Decode to intern and cache the result, unless the entry is
			// flagged to skip the cache.
			return Decode(key, true);
		}
		finally
		{
			Monitor.Exit(locked);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Decode(int key, bool intern)
	{
		int mixA = 983181797;
		int mixB = -896365767 ^ mixA;
		int seed;
		string value = null;
		var firstPass = true;

		while (true)
		{
			// After a redirect changes key, each later pass first checks whether the new key is
			// already cached.
			if (!firstPass && cache.TryGetValue(key, out value))
				return value;
			firstPass = false;

			// One-time setup; it runs again if the reader was released after the cache filled.
			if (reader == null)
			{
				var executingAssembly = Assembly.GetExecutingAssembly();
				state |= 715807299 - mixA ^ mixB;

				// The resource name is built at run time from constant arithmetic instead of being
				// stored as a literal.
				var nameBuilder = new StringBuilder();
				var chunk = (358896835 ^ mixA) + mixB;
				nameBuilder.Append((char)chunk).Append((char)(chunk >> 16));
				chunk = mixA + -713778952 - mixB;
				nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
				chunk = 178433218 - mixA ^ mixB;
				nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
				chunk = (713812792 ^ mixA) - mixB;
				nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
				chunk = mixA + -1788323597 ^ mixB;
				nameBuilder.Append((char)(chunk >> 16)).Append((char)chunk);
				chunk = (mixA ^ 714206009) - mixB;
				nameBuilder.Append((char)chunk).Append((char)(chunk >> 16));
				chunk = -1251059463 + mixA ^ mixB;
				nameBuilder.Append((char)chunk);
				var resourceStream = executingAssembly.GetManifestResourceStream(nameBuilder.ToString());

				var frameIndex = 2;
				var stackTrace = new StackTrace(frameIndex, false);
				state ^= (mixA ^ -896363065) - mixB | frameIndex;
				frameIndex -= 2;
				var stackFrame = stackTrace.GetFrame(frameIndex);
				var callerIndex = frameIndex;
				if (stackFrame == null)
				{
					stackTrace = new StackTrace();
					callerIndex = 1;
					stackFrame = stackTrace.GetFrame(callerIndex);
				}

				var method = stackFrame != null ? stackFrame.GetMethod() : null;
				state ^= frameIndex + (715312193 - mixA ^ mixB);
				var declaringType = method != null ? method.DeclaringType : null;
				if (stackFrame == null)
					state ^= -1250831958 + mixA - mixB;

				var flagged = declaringType == typeof(RuntimeMethodHandle);
				state ^= 1251051433 - mixA + mixB;
				if (!flagged)
				{
					flagged = declaringType == null;
					if (flagged)
					{
						if (IsFrameworkCaller(stackTrace, callerIndex))
							flagged = false;
						else
							state ^= -896412758 ^ mixA ^ mixB;
					}
				}

				// The caller checks here only alter state; they never stop the setup.
				if (flagged == (stackTrace != null))
					state = 32 ^ state;
				state ^= 715318823 - mixA - mixB | 1 + frameIndex;

				reader = new BinaryStreamReader(resourceStream);
				// A nonzero first value is the length of one key shared by every entry. Zero means
				// the next value is the per-entry key length.
				var sharedKeyLength = (short)(reader.ReadInt16() ^ (short)~-(-~-~-~~-~(mixA + -715283311 + mixB)));
				if (sharedKeyLength == 0)
					fixedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~~-~-~-(-~~((mixA ^ -896351196) - mixB))));
				else
					sharedKey = reader.ReadBytes(sharedKeyLength);

				publicKeyToken = GetKeyToken(GetAssemblyName(executingAssembly));

				seed = callerOffset;
				seed ^= -1434925109 - mixA + mixB;
				callerOffset = 0;
				// Folds in the value from TickSource.ciy, then walks a sequence whose bound comes
				// from the seed and mixes each element into the accumulator.
				var ticks = TickSource.ciy();
				seed ^= (int)(uint)ticks;
				seed ^= mixA + -215909518 - mixB;
				seed ^= 1890874065 - mixA + mixB;

				var step = 0;
				var accumulator = seed * (-896360556 ^ mixA ^ mixB) % (743053998 - mixA - mixB);
				var limit = accumulator;
				var enumerator = ((ITypedEnumerable<int>)new SequenceFactory.IndexSequence(mixA + -715312323 | mixB) { cgv = limit }).GetEnumerator();
				try
				{
					while (enumerator.__n7e3482d3e195d46ed3dfdb99())
					{
						var current = enumerator.GetCurrent();
						accumulator ^= step - current << 2;
						step += accumulator >> 3;
					}
				}
				finally
				{
					if (enumerator != null)
						enumerator.__n93bad9098c3b0c1ad0f89173();
				}

				seed ^= (mixA ^ 714633139) + mixB + -~~-(-~-~~(1251051000 - mixA ^ mixB));
				var mixed = accumulator ^ -244162467 - mixA - mixB;
				seed ^= ~-(-~~-(-~-~~(mixA + -1243928620 + mixB)));
				seed = mixed + seed;
				streamSeed = seed;

				state = state & (-982682549 ^ mixA ^ mixB) ^ 1251058061 - mixA + mixB;
				// When the static constructor recorded none of the tested caller flags, state is
				// forced to a fixed value.
				if (((int)callerFlags & ~-~-(-~~-~((mixA ^ -896365780) - mixB))) == 0)
					state = 1251095235 - mixA + mixB;
			}
			else
			{
				seed = streamSeed;
			}

			// This state value cuts the lookup short with a fixed three-character string built
			// from constants, and nothing is cached.
			if (state == (mixA ^ -896393085 ^ mixB))
			{
				var fallback = new char[3];
				fallback[0] = (char)(715312409 - mixA - mixB);
				fallback[1] = '0';
				fallback[2] = (char)(-715312233 + mixA + mixB);
				value = new string(fallback);
				return value;
			}

			// The key and the stream seed together give the entry's byte offset in the resource.
			var position = key ^ -1383697127 - mixA - mixB ^ seed;
			position ^= mixA + 885041818 + mixB;
			reader.GetStream().Position = (long)position;

			byte[] entryKey;
			// The entry key is either the shared key or read from the entry itself, with a length
			// that is fixed or read per entry. Per-entry key bytes are XORed with streamSeed's
			// bytes in little-endian order, cycling every 4 bytes.
			if (sharedKey != null)
			{
				entryKey = sharedKey;
			}
			else
			{
				short entryKeyLength;
				if (fixedKeyLength == -1)
					entryKeyLength = (short)(reader.ReadInt16() ^ (-896399711 ^ mixA) - mixB ^ position);
				else
					entryKeyLength = fixedKeyLength;

				if (entryKeyLength == 0)
				{
					entryKey = null;
				}
				else
				{
					entryKey = reader.ReadBytes(entryKeyLength);
					for (var index = 0; index != entryKey.Length; index = 1 + index)
						entryKey[index] ^= (byte)(streamSeed >> ((index & 3) << 3));
				}
			}

			// The unmasked header is either a redirect marker, or flag bits plus the byte length
			// of the data.
			var header = reader.ReadInt32() ^ position ^ ~-(-~~-~-~(-521994595 - mixA + mixB)) ^ seed;
			if (header == (896365767 ^ mixA | mixB))
			{
				// Redirect: the next 4 bytes, in a shuffled byte order and mixed with the seed,
				// give a new key, and the loop decodes that key instead.
				var redirect = reader.ReadBytes(4);
				key = 1594622160 + mixA ^ mixB ^ seed;
				key = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -key;
				continue;
			}

			// Three bits select ANSI text, compressed data and skipping the cache; the mask
			// applied after them leaves only the length.
			var isAnsi = (header & (177376057 ^ mixA) - mixB) != 0;
			var isCompressed = (header & -896432375 - mixA + mixB) != 0;
			var skipCache = (header & (mixA ^ 714246969) - mixB) != 0;
			header &= 982615816 - mixA ^ mixB;

			var data = reader.ReadBytes(header);
			var keyByte = entryKey[1];
			var dataLength = data.Length;
			// Because + binds tighter than ^ in C#, previous starts as (dataLength + 11) ^ (7 +
			// keyByte).
			var previous = (byte)(dataLength + 11 ^ 7 + keyByte);
			var generator = (entryKey[0] | (uint)entryKey[2] << 8) + ((uint)previous << 3);
			ushort keyStream = 0;
			var pos = 0;
			// A 32-bit linear congruential generator, seeded from entry key bytes 0 and 2 and the
			// length, yields 16 bits every two bytes, used low byte first. Each byte is also XORed
			// with entryKey[1] and with the previous encrypted byte plus 3, so every byte depends
			// on the ones before it.
			while (pos < dataLength)
			{
				if ((1 & pos) == 0)
				{
					generator = generator * (uint)(mixA + -1250837260 - mixB) + (uint)(mixA ^ -894167558 ^ mixB);
					keyStream = (ushort)(generator >> 16);
				}

				var low = (byte)keyStream;
				keyStream >>= 8;
				var encrypted = data[pos];
				data[pos] = (byte)(keyByte ^ encrypted ^ previous + 3 ^ low);
				pos = 1 + pos;
				previous = encrypted;
			}

			var decoded = data;
			// When the token layer applies, each byte is XORed with a token byte rotated left by
			// 3, cycling through the 8 token bytes.
			if (publicKeyToken != null != !(state == mixA + -713704507 + mixB))
			{
				for (var index = 0; index < header; index++)
				{
					var tokenByte = publicKeyToken[7 & index];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					decoded[index] = (byte)(decoded[index] ^ tokenByte);
				}
			}

			var marker = state - 12;
			byte[] text;
			int textLength;
			if (!isCompressed)
			{
				text = decoded;
				textLength = header;
			}
			else
			{
				// Compressed data begins with a 4-byte output length whose bytes run 1, 0, 3, 2
				// from most to least significant. The packed stream follows at offset 4.
				textLength = decoded[2] | decoded[0] << 16 | decoded[3] << 8 | decoded[1] << 24;
				text = new byte[textLength];
				Decompress(decoded, 4, text);
			}

			// ANSI entries map each byte straight to a char; all other entries are decoded as
			// UTF-16 little-endian through Encoding.Unicode.
			if (isAnsi && marker == 716920123 - mixA - mixB)
			{
				var chars = new char[textLength];
				for (var index = 0; index < textLength; index++)
					chars[index] = (char)text[index];
				value = new string(chars);
			}
			else
			{
				value = Encoding.Unicode.GetString(text, 0, text.Length);
			}

			// If marker, which is derived from state, does not reach an expected value, the
			// decoded text is replaced by a number formatted with a one-character format string
			// built from constants.
			marker += (mixA ^ 896365638) + mixB + (marker & 3) << 5;
			if (marker != mixA + -1249439343 - mixB)
			{
				var number = key + header ^ (mixA ^ 715099769) + mixB ^ marker & -1251049980 + mixA - mixB;
				var formatBuilder = new StringBuilder();
				var formatChar = mixA ^ -896365727 ^ mixB;
				formatBuilder.Append((char)(byte)formatChar);
				value = number.ToString(formatBuilder.ToString());
			}

			// Entries flagged to skip the cache are decoded again on every lookup.
			if (!skipCache & intern)
			{
				value = string.Intern(value);
				cache[key] = value;

				// Once the cache holds a set number of entries, the stream and key data are
				// released. A later miss sets them up again through the reader == null branch.
				if (cache.Count == 715323319 - mixA - mixB)
				{
					reader.Close();
					reader = null;
					sharedKey = null;
					publicKeyToken = null;
				}
			}

			return value;
		}
	}

	private static AssemblyName GetAssemblyName(Assembly asm)
	{
		try
		{
			return asm.GetName();
		}
		catch
		{
			// Falls back to parsing FullName when GetName throws.
			return new AssemblyName(asm.FullName);
		}
	}

	private static byte[] GetKeyToken(AssemblyName aname)
	{
		var res = aname.GetPublicKeyToken();
		// An empty token becomes null, so callers only need to test for null.
		if (res != null && res.Length == 0)
			res = null;
		return res;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static bool IsFrameworkCaller(StackTrace stackTrace, int index)
	{
		// Examines the frame after index. It accepts only an assembly with an 8-byte public key
		// token whose first and last bytes match fixed values.
		var sframe = stackTrace.GetFrame(index + 1);
		var assem = sframe != null ? sframe.GetMethod()?.DeclaringType?.Assembly : null;
		if (assem != null)
		{
			var name = GetAssemblyName(assem);
			var tok = GetKeyToken(name);
			if (tok != null && tok.Length == 8 && tok[0] == 183 && tok[7] == 137) 
				return true;
		}
		return false;
	}

	/// <summary>
	/// LZ-style decoder. A flag byte precedes every 8 items, read low bit first: a clear bit copies
	/// one literal byte, and a set bit reads a 2-byte back-reference.
	/// </summary>
	private static void Decompress(byte[] source, int sourceIndex, byte[] target)
	{
		var written = 0;
		var flags = 0;
		var mask = 128;
		var length = target.Length;
		while (written < length)
		{
			// mask starts at 128, so the first pass shifts it to 256 and reads a flag byte.
			if ((mask = mask << 1) == 256)
			{
				mask = 1;
				flags = source[sourceIndex++];
			}

			if ((flags & mask) != 0)
			{
				// The length is the first byte's top 6 bits plus 3, giving 3 to 66. The distance
				// is the low 10 bits of the two bytes read big-endian. For 0x0C 0x05 this gives
				// length 6 and distance 5: six bytes are copied from 5 back, and the pattern
				// repeats where source and destination overlap.
				var count = (source[sourceIndex] >> 2) + 3;
				var distance = (source[sourceIndex] << 8 | source[sourceIndex + 1]) & 1023;
				sourceIndex += 2;
				var copyFrom = written - distance;
				// A reference before the start of the output ends decompression and leaves the
				// rest of target zero.
				if (copyFrom < 0)
					return;

				while ((count = count - 1) >= 0 && written < length)
					target[written++] = target[copyFrom++];
			}
			else
			{
				target[written++] = source[sourceIndex++];
			}
		}
	}

	/// <summary>
	/// Flag bits that the static constructor ORs into callerFlags.
	/// </summary>
	public enum DecodeFlags
	{
		UntrustedCaller = 1,
		ReflectionCaller = 4,
		ManagedCaller = 16,
	}

	/// <summary>
	/// Small little-endian reader over the resource stream.
	/// </summary>
	private sealed class BinaryStreamReader
	{
		private Stream stream;

		private byte[] buffer;

		public BinaryStreamReader(Stream stream)
		{
			this.stream = stream;
			buffer = new byte[4]; // UInt32 buffer
		}

		public Stream GetStream() => stream;

		public short ReadInt16()
		{
			Fill(0x2);
			return (short) (buffer[0] | buffer[1] << 0x8);
		}

		public int ReadInt32()
		{
			Fill(0x4);
			return buffer[0] | buffer[1] << 0x8 | buffer[2] << 0x10 | buffer[3] << 0x18;
		}

		private void ThrowEndOfStream()
		{
			throw new EndOfStreamException();
		}

		/// <summary>
		/// Loops because Stream.Read may return fewer bytes than requested; a zero-byte read before
		/// count bytes arrive throws EndOfStreamException.
		/// </summary>
		private void Fill(int count)
		{
			var offset = 0;
			var n = 0;

			if (count == 0x1)
			{
				n = stream.ReadByte();
				if (n == -1)
					ThrowEndOfStream();

				buffer[0] = unchecked((byte) n);
				return;
			}

			do
			{
				n = stream.Read(buffer, offset, count - offset);
				if (n == 0)
					ThrowEndOfStream();
				offset += n;
			} while (offset < count);
		}

		public void Close()
		{
			var localToInactive = stream;
			stream = null;
			if (localToInactive != null)
				localToInactive.Close();

			buffer = null;
		}

		/// <summary>
		/// Unlike Fill, reaching the end of the stream returns a shorter array instead of throwing;
		/// a negative count throws.
		/// </summary>
		public byte[] ReadBytes(int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException();

			var result = new byte[count];
			var num = 0;
			do
			{
				var read = stream.Read(result, num, count);
				if (read == 0)
					break;

				num += read;
				count -= read;
			} while (count > 0);

			if (num != result.Length)
			{
				var truncated = new byte[num];
				Buffer.BlockCopy(result, 0, truncated, 0, num);
				result = truncated;
			}

			return result;
		}
	}
}
