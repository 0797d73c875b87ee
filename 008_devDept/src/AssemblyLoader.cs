/*
 * Resolves assembly requests against a table of assemblies stored as manifest resources in this
 * assembly, loading each one from memory or from an extracted file. ResolveAssembly is the single
 * path: RegisterResolver hooks it to AppDomain.AssemblyResolve, and LoadAssembly calls it
 * directly. It parses the request into an AssemblyIdentity, searches the entries that
 * EmbeddedAssemblyResources yields, reads the chosen resource (decrypted with StreamCipher and
 * inflated as its flags say) and loads it. Results are kept in AssemblyCache by resource key under
 * a lock on that dictionary, so each key is loaded at most once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;

internal static class AssemblyLoader
{
	#region Constants

	/// <summary>
	/// Windows flag for MoveFileEx that, with a null new name, schedules the existing path for
	/// deletion at the next reboot.
	/// </summary>
	private const int MOVEFILE_DELAY_UNTIL_REBOOT = 4;

	/// <summary>
	/// Decompress compares the header value built by ReadSignature with this and throws on any
	/// other value.
	/// </summary>
	private const int CompressedSignature = -1686991929;

	/// <summary>
	/// Mixed into every decrypted byte by Decrypt, indexed by two bits of the byte position and two
	/// bits of the block counter.
	/// </summary>
	private static readonly byte[] CipherSalt = { 0, 0, 0, 0, 0, 0, 0, 0 };

	#endregion

	#region API DEFINITION

	[System.Runtime.InteropServices.DllImport("kernel32.dll")]
	private static extern bool MoveFileEx(string existingFileName, string newFileName, int dwFlags);

	#endregion API DEFINITION

	#region Caller check

	/// <summary>
	/// NoInlining keeps this frame on the stack, so the fixed frame depth used by
	/// IsCalledFromOwnAssembly holds.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static bool IsCallerTrusted()
	{
		if (!IsCalledFromOwnAssembly()) return false;

		return true;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static bool IsCalledFromOwnAssembly()
	{
		// Frame 0 is this method, 1 is IsCallerTrusted, 2 is the MoveNext of the EnumerateEntries
		// iterator (its body runs on the first MoveNext), and 3 is the method driving that
		// enumeration, such as the foreach in ResolveAssembly.
		var sf = new StackTrace();
		StackFrame frame = sf.GetFrame(3);
		MethodBase method = frame == null ? null : frame.GetMethod();
		Type type = method == null ? null : method.DeclaringType;

		// A missing frame, a method without a declaring type, a RuntimeMethodHandle frame or a
		// type from another assembly all give false.
		if (type == typeof(RuntimeMethodHandle)) return false;
		if (type == null) return false;
		if (type.Assembly != typeof(AssemblyLoader).Assembly) return false;

		return true;
	}

	#endregion

	#region Resolving

	/// <summary>
	/// Must run before the first load the runtime cannot resolve on its own; each call subscribes
	/// the handler again.
	/// </summary>
	internal static void RegisterResolver()
	{
		AppDomain.CurrentDomain.AssemblyResolve += ResolveRuntimeAssembly;
	}

	internal static Assembly LoadAssembly(string assemblyFullName)
	{
		return ResolveAssembly(assemblyFullName);
	}

	private static Assembly ResolveRuntimeAssembly(object sender, ResolveEventArgs e)
	{
		return ResolveAssembly(e.Name);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static Assembly ResolveAssembly(string assemblyFullName)
	{
		// The request is upper-cased and string comparisons below are ordinal, while candidate
		// names are parsed as stored, so an entry matches only if its name, culture and token are
		// stored in upper case too.
		AssemblyIdentity requested = new AssemblyIdentity(assemblyFullName.ToUpperInvariant());
		EmbeddedAssemblyResources.ResourceEntry assemblyEntry = null;
		bool dependencyVersionConflict = false;

		// The scan is skipped only when the request has a token part that matched the null marker,
		// which leaves PublicKeyToken null with HasPublicKeyToken true; such requests go straight
		// to the encoded-name lookup.
		if (!requested.HasPublicKeyToken || requested.PublicKeyToken != null)
		{
			// A null filter makes EnumerateEntries yield all entries, but only after its caller
			// check passes; otherwise it yields nothing.
			foreach (EmbeddedAssemblyResources.ResourceEntry info in EmbeddedAssemblyResources.EnumerateEntries(null))
			{
				// Only entries whose decoded name starts with this prefix are considered;
				// Substring(5) drops the first five characters before the rest is parsed.
				if (!info.GetFullName().StartsWith(ResourceStrings.GetString(985130014), StringComparison.Ordinal))
					continue;

				AssemblyIdentity candidate = new AssemblyIdentity(info.GetFullName().Substring(5));

				if (candidate.Name != requested.Name || candidate.Culture != requested.Culture)
					continue;

				if (requested.HasPublicKeyToken && candidate.PublicKeyToken != requested.PublicKeyToken)
					continue;

				// A different requested version does not end the search: the conflict is recorded
				// and scanning goes on, so a later entry with the right version can still win, but
				// if none does the fallback below is skipped.
				if (requested.HasVersion && candidate.AssemblyVersion != requested.AssemblyVersion)
				{
					dependencyVersionConflict = true;
				}
				else
				{
					assemblyEntry = info;
					break;
				}
			}
		}

		if (assemblyEntry == null && !dependencyVersionConflict)
		{
			// The fallback rebuilds the request without its version and encodes it as UTF-8 then
			// Base64, the form ResourceEntry stores in EncodedFullName; giving a filter also
			// bypasses the caller check.
			string optimisticFullName = requested.ToFullName(false);
			string encodedFullName = Convert.ToBase64String(Encoding.UTF8.GetBytes(optimisticFullName));

			foreach (EmbeddedAssemblyResources.ResourceEntry info in EmbeddedAssemblyResources.EnumerateEntries(encodedFullName))
			{
				assemblyEntry = info;
				break;
			}
		}

		if (assemblyEntry == null)
		{
			return null;
		}

		Assembly assembly;
		Dictionary<string, Assembly> cache = AssemblyCache.Assemblies;

		// The lock spans lookup, read and load, so concurrent requests for one key load it once;
		// the early return still releases the lock.
		lock (cache)
		{
			if (!cache.TryGetValue(assemblyEntry.ResourceKey, out assembly))
			{
				byte[] assemblyData = EmbeddedAssemblyResources.ReadEntryBytes(assemblyEntry);
				if (assemblyData == null)
					return null;

				// Entries flagged 'c' skip the in-memory load; others fall back to an extracted
				// file only on FileLoadException or BadImageFormatException, and other exceptions
				// propagate.
				bool loadFromFile = assemblyEntry.RequiresFileLoad;

				if (!loadFromFile)
				{
					try
					{
						assembly = Assembly.Load(assemblyData);
					}
					catch (FileLoadException)
					{
						loadFromFile = true;
					}
					catch (BadImageFormatException)
					{
						loadFromFile = true;
					}
				}

				if (loadFromFile)
				{
					try
					{
						string tempFile = EmbeddedAssemblyResources.ExtractToTempFile(assemblyEntry, true, assemblyData);
						assembly = Assembly.LoadFrom(tempFile);
					}
					catch
					{
					}
				}

				// Null is cached as well, so a later request for the same key returns null without
				// another attempt.
				cache.Add(assemblyEntry.ResourceKey, assembly);
			}
		}

		return assembly;
	}

	#endregion

	#region Decoding

	private static int ReadSignature(byte[] data, int offset)
	{
		// Byte 0 fills bits 0-7, byte 2 bits 8-15, byte 3 bits 16-23 and byte 1 bits 24-31; bytes
		// 01 02 03 04 give 0x02040301.
		return data[offset] | data[offset + 1] << 24 | data[offset + 2] << 8 | data[offset + 3] << 16;
	}

	private static int ReadLength(byte[] data, int offset)
	{
		// Bytes 0, 3, 1, 2 fill bits 0-7, 8-15, 16-23, 24-31; bytes 01 02 03 04 give 0x03020401.
		return data[offset] | data[offset + 1] << 16 | data[offset + 2] << 24 | data[offset + 3] << 8;
	}

	/// <summary>
	/// Expects an eight-byte header (signature, then uncompressed length) before a raw deflate
	/// stream and returns exactly that many bytes; a wrong signature or short output throws a plain
	/// Exception that ResolveAssembly does not catch.
	/// </summary>
	private static byte[] Decompress(byte[] data)
	{
		int signature = ReadSignature(data, 0);
		if (signature != CompressedSignature)
		{
			throw new Exception();
		}

		int length = ReadLength(data, 4);
		Stream stream = new MemoryStream(data, false);
		stream.Position = 8L;
		stream = new DeflateStream(stream, CompressionMode.Decompress);
		BinaryReader reader = new BinaryReader(stream);
		data = reader.ReadBytes(length);
		reader.Close();

		if (data.Length != length)
		{
			throw new Exception();
		}

		return data;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private static byte[] Decrypt(byte[] data)
	{
		// The Base64 key from ResourceStrings goes through AssemblyKeyProvider.XorBuffer before
		// seeding the cipher; data is changed in place and the same array returned.
		byte[] key = Convert.FromBase64String(ResourceStrings.GetString(985130002));
		AssemblyKeyProvider.XorBuffer(key);
		StreamCipher cipher = new StreamCipher(key);
		int length = data.Length;
		byte counter = 0;
		byte keyByte = 121;
		byte[] salt = CipherSalt;

		// One cipher byte covers each run of 32 data bytes: counter is 0 at indexes 0, 32, 64 and
		// so on. The salt uses counter after its increment, so byte 0 takes salt[0] and salt[1],
		// and byte 31 takes salt[3] and salt[0].
		for (int index = 0; index != length; index++)
		{
			if (counter == 0)
			{
				keyByte = cipher.NextKeyByte();
			}

			counter++;
			if (counter == 32)
			{
				counter = 0;
			}

			data[index] ^= (byte)(keyByte ^ salt[index >> 2 & 3] ^ salt[counter & 3]);
		}

		return data;
	}

	#endregion

	#region Nested types

	/// <summary>
	/// Shared cache of loaded assemblies keyed by resource key with ordinal comparison; callers
	/// lock the dictionary itself.
	/// </summary>
	private static class AssemblyCache
	{
		internal static readonly Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>(StringComparer.Ordinal);
	}

	/// <summary>
	/// Parts recognized by case-insensitive prefixes fill the fields and set their Has flags; any
	/// other part becomes Name, the last one winning, and a malformed version part throws from new
	/// Version.
	/// </summary>
	private struct AssemblyIdentity
	{
		public Version AssemblyVersion;
		public bool HasVersion;
		public string Name;
		public string Culture;
		public bool HasCulture;
		public string PublicKeyToken;
		public bool HasPublicKeyToken;

		public AssemblyIdentity(string fullName)
		{
			this = default(AssemblyIdentity);
			AssemblyVersion = new Version();
			Name = string.Empty;

			foreach (string part in fullName.Split(new char[] { ',' }))
			{
				string token = part.Trim();

				if (token.StartsWith(ResourceStrings.GetString(984958633), StringComparison.OrdinalIgnoreCase))
				{
					AssemblyVersion = new Version(token.Substring(ResourceStrings.GetString(984958633).Length));
					HasVersion = true;
				}
				else if (token.StartsWith(ResourceStrings.GetString(984958814), StringComparison.OrdinalIgnoreCase))
				{
					Culture = token.Substring(ResourceStrings.GetString(984958814).Length);
					if (Culture.Equals(ResourceStrings.GetString(984958799), StringComparison.OrdinalIgnoreCase))
					{
						Culture = null;
					}
					HasCulture = true;
				}
				else if (token.StartsWith(ResourceStrings.GetString(984958845), StringComparison.OrdinalIgnoreCase))
				{
					PublicKeyToken = token.Substring(ResourceStrings.GetString(984958845).Length);
					// A token equal to this marker becomes null with HasPublicKeyToken still true,
					// the exact combination that makes ResolveAssembly skip its table scan.
					if (PublicKeyToken.Equals(ResourceStrings.GetString(984700632), StringComparison.OrdinalIgnoreCase))
					{
						PublicKeyToken = null;
					}
					HasPublicKeyToken = true;
				}
				else
				{
					Name = token;
				}
			}
		}

		public string ToFullName(bool includeVersion)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(Name);

			if (includeVersion)
			{
				builder.Append(ResourceStrings.GetString(984958827)).Append(AssemblyVersion);
			}

			// Culture and token fall back to fixed strings from ResourceStrings when null.
			builder.Append(ResourceStrings.GetString(984958746)).Append(Culture ?? ResourceStrings.GetString(984958725)).Append(ResourceStrings.GetString(984958779)).Append(PublicKeyToken ?? ResourceStrings.GetString(984958755));

			return builder.ToString();
		}
	}

	/// <summary>
	/// Keystream generator over a 256-byte permutation: the constructor shuffles it with the key
	/// repeated to 256 bytes, and NextKeyByte advances two indexes and swaps one pair per output
	/// byte.
	/// </summary>
	private sealed class StreamCipher
	{
		private int first;
		private int second;
		private byte[] state = new byte[256];

		public StreamCipher(byte[] key)
		{
			int keyLength = key.Length;

			for (first = 0; first < 256; first++)
			{
				state[first] = (byte)first;
			}

			first = second = 0;

			for (; first < 256; first++)
			{
				// The sum is masked to 0-255 because + binds tighter than &; key[first %
				// keyLength] repeats the key and needs it non-empty.
				second = second + key[first % keyLength] + state[first] & 255;
				Swap(first, second);
			}
		}

		private void Swap(int a, int b)
		{
			byte temp = state[a];
			state[a] = state[b];
			state[b] = temp;
		}

		public byte NextKeyByte()
		{
			// Continues from the indexes the constructor left: first is 256, so the first call
			// uses 1 (257 & 255), and second keeps its last schedule value instead of starting at
			// zero.
			first = first + 1 & 255;
			second = second + state[first] & 255;
			Swap(first, second);
			return state[(byte)(state[first] + state[second])];
		}
	}

	private static class EmbeddedAssemblyResources
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static IEnumerable<ResourceEntry> EnumerateEntries(string nameFilter)
		{
			// Part 0 of the table is the extraction directory; each entry then takes four parts:
			// Base64 name, resource key with optional flags, Base64 file name, and one part not
			// read here.
			string table = ResourceStrings.GetString(984958949);
			string[] parts = table.Split(new char[] { ',' });

			// Only unfiltered enumeration is checked, and as an iterator the check runs on the
			// first MoveNext.
			if (nameFilter == null && !IsCallerTrusted())
			{
				yield break;
			}

			string directory = parts[0];

			for (int index = 1; index < parts.Length; index += 4)
			{
				string encodedName = parts[index];

				if (nameFilter != null && !encodedName.Equals(nameFilter, StringComparison.Ordinal))
					continue;

				ResourceEntry entry = new ResourceEntry();
				entry.Directory = directory;
				entry.EncodedFullName = encodedName;

				string key = parts[index + 1];
				int separator = key.IndexOf('|');

				if (separator >= 0)
				{
					// Letters before '|' set flags: a encrypted, b deflated, c load from file, f
					// use the resource key as folder; without '|' all stay false.
					string flags = key.Substring(0, separator);
					key = key.Substring(separator + 1);
					entry.IsEncrypted = flags.IndexOf('a') != -1;
					entry.IsDeflated = flags.IndexOf('b') != -1;
					entry.RequiresFileLoad = flags.IndexOf('c') != -1;
					entry.UseResourceKeyAsFolder = flags.IndexOf('f') != -1;
				}

				entry.ResourceKey = key;
				entry.EncodedFileName = parts[index + 2];

				yield return entry;
			}
		}

		/// <summary>
		/// Returns null when the resource is missing; decryption runs before decompression, so
		/// stored data is compressed first and encrypted second.
		/// </summary>
		internal static byte[] ReadEntryBytes(ResourceEntry entry)
		{
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(entry.ResourceKey);
			if (stream == null)
			{
				return null;
			}

			int length = (int)stream.Length;
			byte[] data = new byte[length];
			stream.Read(data, 0, length);
			stream.Dispose();

			if (entry.IsEncrypted)
			{
				data = Decrypt(data);
			}

			if (entry.IsDeflated)
			{
				data = Decompress(data);
			}

			return data;
		}

		internal static string ExtractToTempFile(ResourceEntry entry, bool deleteOnReboot, byte[] data)
		{
			string folderName = entry.UseResourceKeyAsFolder ? entry.ResourceKey : entry.Directory;
			// If the temp folder cannot be created, LocalApplicationData plus a fixed subfolder
			// and the same folder name is used; a failure there throws.
			string folder = Path.Combine(Path.GetTempPath(), folderName);

			try
			{
				Directory.CreateDirectory(folder);
			}
			catch
			{
				folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				folder = Path.Combine(folder, ResourceStrings.GetString(985130103));
				folder = Path.Combine(folder, folderName);
				Directory.CreateDirectory(folder);
			}

			string path = Path.Combine(folder, entry.GetFileName());
			// The lock file beside the target serializes extraction across threads and processes,
			// so one writer creates the file and later callers reuse it as is.
			LockFile lockFile = new LockFile(path + ResourceStrings.GetString(985130090));
			lockFile.Acquire();

			try
			{
				if (!File.Exists(path))
				{
					if (data == null)
					{
						data = ReadEntryBytes(entry);
					}

					File.WriteAllBytes(path, data);

					if (deleteOnReboot)
					{
						try
						{
							MoveFileEx(path, null, MOVEFILE_DELAY_UNTIL_REBOOT);
							MoveFileEx(folder, null, MOVEFILE_DELAY_UNTIL_REBOOT);
						}
						catch
						{
						}
					}
				}
			}
			finally
			{
				lockFile.Release();
			}

			return path;
		}

		/// <summary>
		/// Deletes the file and then its folder, which must be empty; any delete that throws is
		/// scheduled for reboot when deleteOnReboot is set.
		/// </summary>
		internal static void CleanupExtracted(string path, bool deleteOnReboot)
		{
			bool fileDeleted = false;

			try
			{
				File.Delete(path);
				fileDeleted = true;
			}
			catch
			{
			}

			string folder = Path.GetDirectoryName(path);
			bool folderDeleted = false;

			try
			{
				Directory.Delete(folder);
				folderDeleted = true;
			}
			catch
			{
			}

			if (deleteOnReboot)
			{
				if (!fileDeleted)
				{
					try
					{
						MoveFileEx(path, null, MOVEFILE_DELAY_UNTIL_REBOOT);
					}
					catch
					{
					}
				}

				if (!folderDeleted)
				{
					try
					{
						MoveFileEx(folder, null, MOVEFILE_DELAY_UNTIL_REBOOT);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// As a struct it must stay in one variable, since a copy holds its own stream field.
		/// </summary>
		internal struct LockFile
		{
			private readonly string path;
			private FileStream stream;

			public LockFile(string path)
			{
				this = default(LockFile);
				this.path = path;
			}

			public bool TryAcquire()
			{
				try
				{
					if (stream != null)
					{
						return false;
					}

					// FileShare.None makes other opens fail while held, and DeleteOnClose removes
					// the lock file when Release disposes the stream.
					stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None, 128, FileOptions.DeleteOnClose);
				}
				catch
				{
					return false;
				}

				return true;
			}

			public void Acquire()
			{
				// The first failure starts the clock and sleeps 25 ms; later ones double the delay
				// to a 250 ms cap (50, 100, 200, 250), and past 300 seconds a TimeoutException
				// names the lock path.
				Stopwatch watch = null;
				int delay = 25;
				int maxDelay = 250;

				while (!TryAcquire())
				{
					if (watch == null)
					{
						watch = Stopwatch.StartNew();
					}
					else
					{
						if (watch.Elapsed.TotalSeconds > 300d)
						{
							throw new TimeoutException(string.Format(ResourceStrings.GetString(984958932), path));
						}

						if (delay < maxDelay)
						{
							delay = Math.Min(delay * 2, maxDelay);
						}
					}

					Thread.Sleep(delay);
				}
			}

			public void Release()
			{
				if (stream != null)
				{
					stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// The Base64 names decode as UTF-8 on first use and are cached in the private fields.
		/// </summary>
		internal sealed class ResourceEntry
		{
			public string EncodedFullName;
			private string fullName;
			public string Directory;
			public string ResourceKey;
			public bool IsEncrypted;
			public bool IsDeflated;
			public bool RequiresFileLoad;
			public bool ReservedFlagD;
			public bool ReservedFlagE;
			public bool UseResourceKeyAsFolder;
			public string EncodedFileName;
			private string fileName;

			public string GetFullName()
			{
				if (fullName == null)
				{
					byte[] raw = Convert.FromBase64String(EncodedFullName);
					fullName = Encoding.UTF8.GetString(raw, 0, raw.Length);
				}

				return fullName;
			}

			public string GetFileName()
			{
				if (fileName == null)
				{
					byte[] raw = Convert.FromBase64String(EncodedFileName);
					fileName = Encoding.UTF8.GetString(raw, 0, raw.Length);
				}

				return fileName;
			}
		}
	}

	#endregion
}
