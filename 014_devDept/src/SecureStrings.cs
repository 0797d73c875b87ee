/*
 * Turns strings into protected byte arrays and back, and scrubs plaintext from memory.
 * ProtectString UTF-8 encodes the text, passes it to BlockCipherHelper with key bytes from
 * GetKeyMaterial, then zeroes the temporary buffer; UnprotectString runs the same steps in
 * reverse. LoadEntry wraps bytes from ResourceFiles in a CacheSlot whose state is already ready
 * and closed, or returns null when none are found.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

internal static class SecureStrings
{
	public static CacheSlot LoadEntry(string v)
	{
		var b = ResourceFiles.cfv(v);
		if (b == null)
			return null;

		return new CacheSlot
		{
			bfz = new AsyncState
			{
				Data = b,
				IsReady = true,
				IsClosed = true
			}
		};
	}

	public static byte[] ProtectString(string value)
	{
		if (value == null)
			return null;

		// Empty input maps to an empty array without calling the cipher, and UnprotectString
		// mirrors this by returning string.Empty.
		if (value.Length == 0)
			return new byte[0];

		var valueBytes = Encoding.UTF8.GetBytes(value);

		var enc = BlockCipherHelper.cpk(valueBytes, DynamicLookup.ResolveEnum(), GetKeyMaterial);

		Array.Clear(valueBytes, 0, valueBytes.Length);
		return enc;
	}

	public static string UnprotectString(byte[] value, bool intern)
	{
		if (value == null)
			return null;

		if (value.Length == 0)
			return string.Empty;

		var b = BlockCipherHelper.cpl<byte>(value, 0, DynamicLookup.ResolveEnum(), GetKeyMaterial, intern);
		var str = Encoding.UTF8.GetString(b);
		Array.Clear(b, 0, b.Length);
		return str;
	}

	public static void WipeString(string str)
	{
		// Avoid wiping an interned string.
		if (string.IsInterned(str) != null)
			return;

		var index = 0;
		GCHandle gcHandle = new GCHandle();
		try
		{
			// Pinning holds the string's characters at a fixed address while they are overwritten
			// through the raw pointer.
			gcHandle = GCHandle.Alloc
			(
				str,
				GCHandleType.Pinned
			);

			var ptr = gcHandle.AddrOfPinnedObject();

			var isPtr4 = 4 == IntPtr.Size;

			var len = str.Length * 2;
			index = 0;
			// Zeroes whole pointer-sized chunks first, then the 2-byte tail. For example, a 5-char
			// string is 10 bytes, which on 64-bit takes one 8-byte write and one 2-byte write.
			while (index + IntPtr.Size <= len)
			{
				if (isPtr4)
					Marshal.WriteInt32(ptr, index, 0);
				else
					Marshal.WriteInt64(ptr, index, 0);
				index += IntPtr.Size;
			}

			while (index < len)
			{
				Marshal.WriteInt16(ptr, index, 0);
				index += 2;
			}

			gcHandle.Free();
		}
		catch (Exception)
		{
			if (gcHandle.IsAllocated)
				gcHandle.Free();
		}
	}

	private static byte[] GetKeyMaterial() => (byte[])LicenseChecker.goo()
			.bse(LicenseChecker.goq(), "", null);
}
